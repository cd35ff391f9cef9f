using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dapper;
using Insider.Tools.Logo;
using MySqlConnector;
using QS.Journal;
using QS.Navigation;
using QS.Project.Domain;
using QS.Project.Journal;

namespace Insider.Tests.CloudJobs
{
	/// <summary>
	/// A scope of the program's container whose navigation opens a page by resolving its view model (no display) and
	/// remembers the last one, and whose logo file picker answers <see cref="PickedFile"/>.
	/// </summary>
	class Pages : INavigationManager, ILogoFilePicker
	{
		public Pages(IContainer container)
		{
			Scope = container.BeginLifetimeScope(b => b.RegisterInstance(this).As<INavigationManager>().As<ILogoFilePicker>());
		}

		public ILifetimeScope Scope { get; }
		public object Last { get; private set; }
		public string PickedFile { get; set; }

		public T Dialog<T>(IEntityUoWBuilder uowBuilder) => Scope.Resolve<T>(new TypedParameter(typeof(IEntityUoWBuilder), uowBuilder));

		public IPage<T> OpenViewModel<T>(IDialogViewModel master = null) => Open(Scope.Resolve<T>());
		public IPage<T> OpenViewModel<T, TArg>(IDialogViewModel master, TArg arg) => Open(Scope.Resolve<T>(new TypedParameter(typeof(TArg), arg)));
		IPage<T> Open<T>(T viewModel)
		{
			Last = viewModel;
			return new Page<T>(viewModel);
		}
		public bool AskClosePage(IPage page, CloseSource source = CloseSource.ClosePage) => true;
		public Task<string> PickImageAsync(string title) => Task.FromResult(PickedFile);

		/// <summary>The journal's rows once its latest load has been applied.</summary>
		public static async Task<List<TNode>> Load<TNode>(JournalViewModelBase<TNode> journal)
		{
			_ = journal.Items;
			await journal.LoadingTask;
			return journal.Items.ToList();
		}

		/// <summary>
		/// An account named <paramref name="name"/> and a server whose service login (the test login) reaches the hosted
		/// test database insider_client_test.
		/// </summary>
		public static (int Account, int Server) Account(MySqlConnection connection, string name)
		{
			var login = new MySqlConnectionStringBuilder(TestSettings.ConnectionString);
			int server = connection.ExecuteScalar<int>("INSERT INTO servers (server_address, service_user, service_password) VALUES (@Server, @UserID, @Password); SELECT LAST_INSERT_ID();",
				new { login.Server, login.UserID, login.Password });
			int account = connection.ExecuteScalar<int>("INSERT INTO accounts (login, customer) VALUES (@name, @name); SELECT LAST_INSERT_ID();", new { name });
			return (account, server);
		}

		public static int Database(MySqlConnection connection, (int Account, int Server) ids, string name) =>
			connection.ExecuteScalar<int>("INSERT INTO bases (base_name, real_name, server_id, account_id) VALUES (@name, 'insider_client_test', @Server, @Account); SELECT LAST_INSERT_ID();",
				new { name, ids.Server, ids.Account });

		public static string HostedDatabase => new MySqlConnectionStringBuilder(TestSettings.ConnectionString) { Database = "insider_client_test" }.ConnectionString;
	}
}
