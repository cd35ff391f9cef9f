/*
 * Runs the client and serial number screens against the live database, opening dialogs through
 * TestContainer.Dialog, which the static using brings in. The first test saves a client and
 * attaches an account, a serial number and a cloud user to it. It then finds the client in the
 * journal by part of its notification email and deletes it with the journal's Удалить action; the
 * account and serial go with it, while the cloud user stays with client_id set to NULL. The second
 * test fills a new serial number, switches code versions, saves, lists and decodes it, then copies
 * it into a new dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BRAVEBEX.Inside.Domain.Cloud;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using Dapper;
using Insider.Journal.ViewModels.CRM;
using Insider.Tools.Serial;
using Insider.ViewModels.CRM;
using MySqlConnector;
using QS.DomainModel.UoW;
using QS.Project.Domain;
using Workwear.Tools.Features;
using Xunit;

using static Insider.Tests.TestContainer;

namespace Insider.Tests.Crm
{
	// "CRM": Клиенты and Серийные номера, through their journals and dialogs.
	public class CrmTests
	{
		[Fact]
		public async Task ClientIsFoundByNotificationEmailAndDeletedWithItsAccountsAndSerials()
		{
			using var container = TestContainer.Build();
			string tag = Guid.NewGuid().ToString("N");
			var dialog = Dialog<ClientViewModel>(container, EntityUoWBuilder.ForCreate());
			dialog.Entity.Name = "Клиент " + tag;
			dialog.Entity.EmailNotification = tag + "@notify.test";
			Assert.True(dialog.Save());
			using(var uow = container.Resolve<IUnitOfWorkFactory>().Create()) {
				var client = uow.GetById<Client>(dialog.Entity.Id);
				uow.Save(new Account { Login = tag, Client = client });
				uow.Save(new SerialNumber { Number = tag, Client = client });
				uow.Save(new CloudUser { Login = tag, Client = client });
				uow.Commit();
			}

			using var journal = container.Resolve<ClientJournalViewModel>();
			// Searching by the partial email, not by the name, must still find the client.
			journal.Search.SearchText = tag + "@notify";
			// Items is read before LoadingTask is awaited, in the same way as Pages.Load.
			_ = journal.Items;
			await journal.LoadingTask;
			journal.SelectedItems = new object[] { Assert.Single(journal.Items) };
			journal.ButtonActionsViewModel.Actions.Single(a => a.Title == "Удалить").Execute();
			// The delete action reloads the journal, so the task is awaited again before checking
			// that it is empty.
			await journal.LoadingTask;
			Assert.Empty(journal.Items);

			using var connection = new MySqlConnection(TestSettings.ConnectionString);
			Assert.Equal(0, connection.ExecuteScalar<int>("SELECT (SELECT COUNT(*) FROM clients WHERE id = @id) + (SELECT COUNT(*) FROM accounts WHERE login = @tag)"
				+ " + (SELECT COUNT(*) FROM serial_numbers WHERE number = @tag)", new { id = dialog.Entity.Id, tag }));
			// QuerySingle requires the cloud user row to still exist; only its client link is
			// cleared.
			Assert.Null(connection.QuerySingle<int?>("SELECT client_id FROM cloud_users WHERE login = @tag", new { tag }));
		}

		[Fact]
		public async Task NewV3NumberIsWrittenSavedListedDecodedAndDuplicated()
		{
			using var container = TestContainer.Build();
			string tag = Guid.NewGuid().ToString("N");
			var client = new Client { Name = "Клиент " + tag };
			var product = new Product { Name = "Продукт " + tag };
			product.Editions.Add(new ProductEdition { Product = product, Name = "Редакция " + tag, CodeNumber = 4 });
			using(var uow = container.Resolve<IUnitOfWorkFactory>().Create()) {
				uow.Save(client);
				uow.Save(product);
				uow.Commit();
			}

			var dialog = Dialog<SerialNumberViewModel>(container, EntityUoWBuilder.ForCreate());
			dialog.Entity.Client = dialog.UoW.GetById<Client>(client.Id);
			dialog.ChangingNumber = true;
			dialog.Product = dialog.UoW.GetById<Product>(product.Id);
			dialog.ProductEdition = dialog.Product.Editions.Single();
			dialog.Users = 7;
			dialog.Employees = 300;
			dialog.ExpiryDate = DateTime.Today.AddYears(2);
			dialog.PaidFeatures = new List<PaidFeatures> { PaidFeatures.ClaimsLk };
			dialog.CodeVersion = 2;
			// With CodeVersion 2 the built number decodes as version 2. Switching to 3 before
			// ReplaceSerialCommand puts a version 3 number into the entity.
			Assert.Equal(2, new PrivateSNDecoder { Number = dialog.Number }.CodeVersion);
			dialog.CodeVersion = 3;
			dialog.ReplaceSerialCommand.Execute(null);
			Assert.Equal(dialog.Number, dialog.Entity.Number);
			Assert.True(dialog.Save());

			using var journal = container.Resolve<SerialNumberJournalViewModel>();
			journal.Search.SearchText = tag;
			_ = journal.Items;
			await journal.LoadingTask;
			var node = Assert.Single(journal.Items);
			// The journal shows users and employees as text, and the edition by its name.
			Assert.Equal(("7", "300", "Редакция " + tag), (node.UsersText, node.EmployeesText, node.Edition));

			var opened = Dialog<SerialNumberViewModel>(container, EntityUoWBuilder.ForOpen(node.Id));
			// The reopened dialog's OpenDecoder and PrivateDecoder are each checked on one field.
			Assert.Contains("Пользователей: 7", opened.OpenDecoder.ComponentsText);
			Assert.Contains("Сотрудников: 300", opened.PrivateDecoder.ComponentsText);

			var copy = Dialog<SerialNumberViewModel>(container, EntityUoWBuilder.ForCreate());
			copy.CopyFrom(node.Id);
			// CopyFrom brings over the client, product, users and employees, and Instance is
			// expected to be 2.
			Assert.Equal((client.Id, product.Id, 7, 300, 2), (copy.Entity.Client.Id, copy.Product.Id, (int)copy.Users, (int)copy.Employees, (int)copy.Instance));
			Assert.Equal(new[] { PaidFeatures.ClaimsLk }, copy.PaidFeatures);
		}
	}
}
