/*
 * Exercises products, their editions and sender tokens, product versions and bug reports through
 * the real journals and dialogs on the test container. The database is shared, so each test builds
 * its own container and tags everything with a fresh GUID to find its own rows. SaveProduct seeds
 * the data, and the journal tests then read Items to start loading and await LoadingTask after
 * each filter change. Until polls for work that completes asynchronously, such as token saves,
 * before the next step reads the result.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Inside.Domain.Bug;
using BRAVEBEX.Inside.Domain.Production;
using Dapper;
using Insider.Journal.ViewModels.Bug;
using Insider.Journal.ViewModels.Production;
using Insider.Repository.Production;
using Insider.ViewModels.Bug;
using Insider.ViewModels.Production;
using MySqlConnector;
using QS.Dialog;
using QS.DomainModel.UoW;
using QS.Project.Domain;
using Xunit;

using static Insider.Tests.TestContainer;

namespace Insider.Tests.Production
{
	// "Программы": Продукты, Версии and Ошибки, through their journals and dialogs.
	public class ProductionTests
	{
		/// <summary>
		/// Records the last copied text so the copy commands can be checked.
		/// </summary>
		class Clipboard : IClipboardService
		{
			public string Text;
			public void SetText(string text) => Text = text;
		}

		/// <summary>
		/// Polls up to 100 times, 100 ms apart, so it waits about 10 seconds. The final assert
		/// makes a timeout fail the test instead of letting it continue on stale state.
		/// </summary>
		static async Task Until(Func<bool> done)
		{
			for(int i = 0; i < 100 && !done(); i++)
				await Task.Delay(100);
			Assert.True(done());
		}

		/// <summary>
		/// Saves the product first, then sets each extra entity's Product property by reflection
		/// and commits everything in one unit of work. Each extra must therefore expose a public
		/// settable property named Product, or GetProperty returns null and SetValue throws.
		/// </summary>
		static Product SaveProduct(IContainer container, string tag, params object[] more)
		{
			var product = new Product { Name = "Продукт " + tag, InternalName = tag };
			using var uow = container.Resolve<IUnitOfWorkFactory>().Create();
			uow.Save(product);
			foreach(var entity in more) {
				entity.GetType().GetProperty("Product").SetValue(entity, product);
				uow.Save(entity);
			}
			uow.Commit();
			return product;
		}

		[Fact]
		public async Task ProductKeepsItsEditionsAndItsSenderTokensLiveInTheCloud()
		{
			using var container = TestContainer.Build();
			// The "N" format gives 32 hex digits with no dashes, which are matched as plain
			// substrings in stack traces, names and mail lines.
			string tag = Guid.NewGuid().ToString("N");
			var dialog = Dialog<ProductViewModel>(container, EntityUoWBuilder.ForCreate());
			Assert.True(dialog.EmailTokensViewModel.IsNewProduct);
			dialog.Entity.Name = "Продукт " + tag;
			dialog.AddEditionCommand.Execute(null);
			dialog.AddEditionCommand.Execute(null);
			dialog.AddEditionCommand.Execute(null);
			// Three editions were added and the first is removed before saving. The stored code
			// numbers 2 and 3 show that the remaining editions keep their numbers instead of being
			// renumbered from 1.
			dialog.SelectedEdition = dialog.Entity.Editions[0];
			dialog.DeleteEditionCommand.Execute(null);
			Assert.True(dialog.Save());
			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			Assert.Equal(new[] { 2, 3 }, connection.Query<int>("SELECT code_number FROM product_editions WHERE product_id = @Id ORDER BY code_number", new { dialog.Entity.Id }));
			// The serial numbers' list of products with their editions holds it once.
			using(var uow = container.Resolve<IUnitOfWorkFactory>().Create())
				Assert.Equal(2, Assert.Single(container.Resolve<ProductRepository>().GetProducts(uow), p => p.Id == dialog.Entity.Id).Editions.Count);

			var clipboard = new Clipboard();
			var tokens = container.Resolve<ProductEmailTokensViewModel>(new TypedParameter(typeof(Product), dialog.Entity), new TypedParameter(typeof(IClipboardService), clipboard));
			tokens.CreateTokenCommand.Execute(null);
			// Creating a token finishes asynchronously, and the new token becomes the selection
			// when it is ready.
			await Until(() => tokens.SelectedToken != null);
			var token = tokens.SelectedToken;
			token.SenderName = "Отправитель " + tag;
			// The sender name is saved in the background, and SavedSenderName catches up once the
			// save completes.
			await Until(() => token.SavedSenderName == token.SenderName);
			// A whitespace-only name is refused, and the property keeps the last saved value.
			token.SenderName = " ";
			Assert.Equal("Отправитель " + tag, token.SenderName);
			tokens.CopyTokenCommand.Execute(null);
			Assert.Equal(token.Token, clipboard.Text);

			// A second view model on the same product loads independently, which shows the token
			// and its sender name were persisted and not just held in memory.
			var reopened = container.Resolve<ProductEmailTokensViewModel>(new TypedParameter(typeof(Product), dialog.Entity), new TypedParameter(typeof(IClipboardService), clipboard));
			reopened.Load();
			await Until(() => reopened.Tokens.Any(t => t.Id == token.Id && t.SenderName == "Отправитель " + tag));
			// The token is deleted through the first view model, and a fresh load of the second
			// one confirms it is gone from storage.
			tokens.DeleteTokenCommand.Execute(null);
			await Until(() => !tokens.Tokens.Contains(token));
			reopened.Load();
			await Until(() => !reopened.Tokens.Any(t => t.Id == token.Id));
		}

		[Fact]
		public async Task VersionsAreFilteredCountedCopiedAndSwitchedOffAndOn()
		{
			using var container = TestContainer.Build();
			string tag = Guid.NewGuid().ToString("N");
			// Version(0, 1) is 1.0 dated in month 1 and Version(1, 2) is 1.1 dated in month 2 of
			// the same year. Both carry the tag as their comment.
			ProductVersion Version(uint minor, int month) => new ProductVersion { VersionMajor = 1, VersionMinor = minor, Date = new DateTime(2020, month, 10), Comment = tag };
			// The two requests report client version 1.0 from one IP with two serials, so version
			// 1.0 counts 2 requests, 1 unique IP and 2 unique serials.
			UpdateRequest Request(string ip, string serial) => new UpdateRequest { Time = DateTime.Now, ClientVersion = "1.0", ClientIp = ip, Serial = serial };
			var product = SaveProduct(container, tag, Version(0, 1), Version(1, 2), Request("10.0.0.1", "A"), Request("10.0.0.1", "B"));

			using var journal = container.Resolve<ProductVersionJournalViewModel>();
			var filter = (ProductVersionFilterViewModel)journal.JournalFilter;
			filter.Product = product;
			// Reading Items starts the load, which the next line awaits.
			_ = journal.Items;
			await journal.LoadingTask;
			var first = journal.Items.Single(n => n.FullVersion == "1.0");
			Assert.Equal((2, (2, 1, 2)), (journal.Items.Count, (first.RequestsCount, first.UniqueIps, first.UniqueSerials)));
			// A start date on the first of month 2 drops 1.0, dated the 10th of month 1, and keeps
			// only 1.1.
			filter.StartDate = new DateTime(2020, 2, 1);
			await journal.LoadingTask;
			Assert.Equal("1.1", Assert.Single(journal.Items).FullVersion);

			filter.StartDate = null;
			await journal.LoadingTask;
			// A single action switches between "Выключить" and "Включить". After everything is
			// disabled and reselected, its title must read "Включить".
			var toggle = journal.ButtonActionsViewModel.Actions.Single(a => a.Title == "Выключить");
			// The selection is set again after each reload because the toggle and its title act on
			// the selected rows.
			journal.SelectedItems = journal.Items.Cast<object>().ToArray();
			toggle.Execute();
			await journal.LoadingTask;
			Assert.All(journal.Items, n => Assert.True(n.Disabled));
			journal.SelectedItems = journal.Items.Cast<object>().ToArray();
			Assert.Equal("Включить", toggle.Title);
			toggle.Execute();
			await journal.LoadingTask;
			Assert.All(journal.Items, n => Assert.False(n.Disabled));

			var copy = Dialog<ProductVersionViewModel>(container, EntityUoWBuilder.ForCreate());
			// Copying fills the version text, product and comment from the source version into the
			// new dialog.
			copy.CopyProductVersionFrom(first.Id);
			Assert.Equal(("1.0", product.Id, tag), (copy.VersionText, copy.Entity.Product.Id, copy.Entity.Comment));
			copy.Entity.LinkInstall = "https://example.org/setup-{version}.exe";
			copy.Entity.LinkNews = "новость";
			// The installer command is enabled for the templated address, but the news command
			// stays disabled for text that is not an address.
			Assert.Equal((true, false), (copy.OpenInstallerLinkCommand.CanExecute(null), copy.OpenNewsLinkCommand.CanExecute(null)));
		}

		[Fact]
		public async Task ReportsAreFilteredChangedAndFixedWithTheChosenReporterMailed()
		{
			using var container = TestContainer.Build();
			string tag = Guid.NewGuid().ToString("N");
			// Each report carries one log message and a stack trace ending in the tag and its own
			// version, so a stack-trace filter of tag plus " at 1.1" matches exactly one report.
			BugReport Report(BugStatus status, string version, string email) {
				var report = new BugReport { Created = DateTime.Now, LastUpdate = DateTime.Now, Status = status,
					VersionString = version, ReportersEmails = email, StackTrace = "System.Exception: " + tag + " at " + version };
				report.Messages.Add(new BugReportMessage { RootReport = report, Created = DateTime.Now, LogContent = "2020-01-10 10:00:00.0000|Error|App|Crash" });
				return report;
			}
			// Two reports belong to the product. A third with no product and version "1.0-beta" is
			// saved separately to feed the version list offered when no product is chosen.
			var product = SaveProduct(container, tag, Report(BugStatus.New, "1.0", "a" + tag + "@r.test"), Report(BugStatus.InWork, "1.1", "b" + tag + "@r.test"));
			using(var uow = container.Resolve<IUnitOfWorkFactory>().Create()) {
				uow.Save(Report(BugStatus.New, "1.0-beta", null));
				uow.Commit();
			}
			var clipboard = new Clipboard();
			using var journal = container.Resolve<BugReportJournalViewModel>(new TypedParameter(typeof(IClipboardService), clipboard));
			// With no product chosen, the versions of reports without one are offered.
			Assert.Contains("1.0-beta", journal.Filter.Versions);
			journal.Filter.Product = product;
			_ = journal.Items;
			await journal.LoadingTask;
			// Before Status is cleared, only the New report (1.0) passes, and the InWork report
			// (1.1) appears once Status is null.
			Assert.Equal("1.0", Assert.Single(journal.Items).Version);
			journal.Filter.Status = null;
			journal.Filter.StackTrace = tag + " at 1.1";
			await journal.LoadingTask;
			Assert.Equal("1.1", Assert.Single(journal.Items).Version);
			journal.Filter.StackTrace = null;
			// Filtering on version 1.0 leaves the single report whose number is copied next.
			journal.Filter.Version = "1.0";
			await journal.LoadingTask;
			var node = Assert.Single(journal.Items);
			journal.SelectedItems = new object[] { node };
			journal.PopupActionsList.Single(a => a.Title == "Скопировать номер ошибки").Execute();
			Assert.Equal(node.Id.ToString(), clipboard.Text);
			journal.Filter.Version = null;
			await journal.LoadingTask;

			// Both reports are loaded through the journal's unit of work and are passed to both
			// dialogs.
			var reports = journal.UoW.GetAll<BugReport>().Where(b => b.Product == product).ToArray();
			var change = container.Resolve<ChangeStatusViewModel>(new TypedParameter(typeof(BugReport[]), reports));
			change.Status = BugStatus.Rejected;
			change.Comment = "Комментарий " + tag;
			// The status is set to Rejected with a comment, and marking as fixed then overrides
			// it, so both rows end up Fixed.
			change.ConfirmCommand.Execute(null);
			var fix = container.Resolve<MarkAsFixedViewModel>(new TypedParameter(typeof(BugReport[]), reports));
			fix.FixedInVersion = "1.2";
			fix.ProblemDescription = "Исправлено " + tag;
			// The recipients are the reporters' addresses, and only the one starting with "b" is
			// ticked, so the mail goes to that address alone.
			fix.RecipientsViewModel.Items.Single(r => r.Title.StartsWith("b")).Selected = true;
			fix.ConfirmCommand.Execute(null);

			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			var stored = connection.Query<(string, string, string)>("SELECT status, fixed_in_version, comments FROM bug_reports WHERE product_id = @Id", new { product.Id }).ToList();
			Assert.Equal(2, stored.Count);
			Assert.All(stored, s => Assert.Equal(("Fixed", "1.2"), (s.Item1, s.Item2)));
			// Every comments column ends with one entry: a day.month.year hours:minutes stamp, " -
			// ", the author, a colon and the comment text.
			Assert.All(stored, s => Assert.Matches(@"^\d\d\.\d\d\.\d{4} \d\d:\d\d - .+: Комментарий " + tag + "$", s.Item3));
			// The mail job appends one JSON line per message to emails.jsonl in the cloud data
			// folder, and the tag picks out this test's message.
			var mail = File.ReadLines(Path.Combine(TestSettings.CloudDataFolder, "emails.jsonl")).Single(l => l.Contains(tag));
			Assert.Contains("\"to\":[\"b" + tag + "@r.test\"]", mail);

			var report = Dialog<BugReportViewModel>(container, EntityUoWBuilder.ForOpen(node.Id));
			// The stack trace and the selected message's log are split into styled segments. The
			// exception type and the "Error" level field each get their own style.
			Assert.Contains(report.StackTraceSegments, s => s.Style == BugTextStyle.Exception && s.Text == "System.Exception:");
			report.SelectedMessage = report.Messages.Single();
			Assert.Contains(report.LogSegments, s => s.Style == BugTextStyle.Error && s.Text == "Error");
			report.Status = BugStatus.InWork;
			report.FixedInVersion = null;
			Assert.True(report.Save());
			// CONCAT with IFNULL yields exactly "InWork" only if the status was stored and
			// fixed_in_version was cleared to NULL or empty.
			Assert.Equal("InWork", connection.QuerySingle<string>("SELECT CONCAT(status, IFNULL(fixed_in_version, '')) FROM bug_reports WHERE id = @Id", new { node.Id }));
		}
	}
}
