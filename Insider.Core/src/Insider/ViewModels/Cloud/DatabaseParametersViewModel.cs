/*
 * Edits the key/value rows of a database's base_parameters table, connecting with the service
 * connection string of the parent DatabaseViewModel's Entity. LoadIfNeeded reads the rows into
 * Parameters once. Add and Remove then change only that list, and Apply writes it back in one
 * transaction. loadedNames holds the names stored at the last load or apply, and Apply uses it to
 * find rows to delete. Apply does nothing, and AddCommand stays disabled, until a load has
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySqlConnector;
using NLog;
using QS.Commands;
using QS.Dialog;
using QS.Extensions.Observable.Collections.List;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.ViewModels;

namespace Insider.ViewModels.Cloud
{
	public class DatabaseParametersViewModel : ViewModelBase
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		private readonly DatabaseViewModel databaseViewModel;
		private readonly IInteractiveService interactive;
		private bool isLoaded;
		private DatabaseParameter selectedParameter;
		private List<string> loadedNames = new List<string>();

		public IObservableList<DatabaseParameter> Parameters { get; } = new ObservableList<DatabaseParameter>();

		public DatabaseParametersViewModel(DatabaseViewModel databaseViewModel, IInteractiveService interactive)
		{
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));
			this.databaseViewModel = databaseViewModel ?? throw new ArgumentNullException(nameof(databaseViewModel));

			// CanExecuteChangedWith re-checks AddCommand whenever IsLoaded changes and
			// RemoveCommand whenever SelectedParameter changes.
			LoadCommand = new DelegateCommand(LoadIfNeeded);
			AddCommand = new DelegateCommand(Add, () => IsLoaded);
			AddCommand.CanExecuteChangedWith(this, x => x.IsLoaded);
			RemoveCommand = new DelegateCommand(Remove, () => SelectedParameter != null);
			RemoveCommand.CanExecuteChangedWith(this, x => x.SelectedParameter);
		}

		public DelegateCommand LoadCommand { get; }
		public DelegateCommand AddCommand { get; }
		public DelegateCommand RemoveCommand { get; }

		public Database Entity => databaseViewModel.Entity;

		public virtual bool IsLoaded { get => isLoaded; private set => SetField(ref isLoaded, value); }
		public virtual DatabaseParameter SelectedParameter { get => selectedParameter; set => SetField(ref selectedParameter, value); }

		public void LoadIfNeeded()
		{
			// After one successful load, later calls return without reading the table again.
			if(IsLoaded)
				return;

			try
			{
				using(MySqlConnection connection = new MySqlConnection(Entity.ServiceConnectionStringBuilder.ConnectionString))
				{
					List<DatabaseParameter> loaded = connection.Query<DatabaseParameter>(
						"SELECT name AS Name, str_value AS Value FROM base_parameters ORDER BY name").ToList();
					Parameters.Clear();

					foreach(DatabaseParameter parameter in loaded)
						Parameters.Add(parameter);

					loadedNames = loaded.Select(x => x.Name).ToList();
				}
				IsLoaded = true;
			}
			catch(Exception ex)
			{
				// IsLoaded stays false after a failure, so the next call tries again.
				logger.Error(ex, "Не удалось загрузить параметры базы.");
				interactive.ShowMessage(ImportanceLevel.Warning, "Не удалось загрузить параметры базы: " + ex.Message);
			}
		}

		public void Add()
		{
			// The empty name makes Apply throw until the user fills it in.
			DatabaseParameter parameter = new DatabaseParameter { IsNew = true, Name = ""};
			Parameters.Add(parameter);
			SelectedParameter = parameter;
		}

		public void Remove()
		{
			// The table row is deleted only on Apply, and only if its name is in loadedNames.
			Parameters.Remove(SelectedParameter);
		}

		public void Apply()
		{
			if(!IsLoaded)
				return;

			// Both checks throw before a connection is opened, so nothing is written. Duplicates
			// are found with the default case-sensitive string comparison.
			if(Parameters.FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Name)) != null)
				throw new InvalidOperationException("У параметра базы не заполнено имя.");

			var duplicate = Parameters.GroupBy(x => x.Name).FirstOrDefault(x => x.Count() > 1);
			if(duplicate != null)
				throw new InvalidOperationException($"Параметр базы \"{duplicate.Key}\" указан несколько раз.");

			using(MySqlConnection connection = new MySqlConnection(Entity.ServiceConnectionStringBuilder.ConnectionString))
			{
				connection.Open();
				using(MySqlTransaction transaction = connection.BeginTransaction())
				{
					//Удаление параметров, которые есть в базе, но отсутствуют в модели.
					var removed = loadedNames.Except(Parameters.Select(x => x.Name)).ToList();
					// Example: loaded names {a, b} and list names {a, c} delete b and upsert a and
					// c; renaming a loaded row likewise deletes its old name.
					if(removed.Any()) {
						// Dapper expands the removed list into the values of the IN clause.
						connection.Execute(
							"DELETE FROM base_parameters WHERE name IN @removed",
							new { removed },
							transaction);
					}
					//Добавление новых параметров и обновление значений существующих.
					connection.Execute(
						"INSERT INTO base_parameters (name, str_value) VALUES (@Name, @Value) ON DUPLICATE KEY UPDATE str_value = VALUES(str_value)", Parameters, transaction);

					// Dapper runs the upsert once for each item in Parameters. If anything throws
					// before this commit, disposing the transaction rolls the changes back, and
					// loadedNames and IsNew stay as they were.
					transaction.Commit();
				}
			}
			// The snapshot moves forward only after the commit, so the next Apply compares against
			// what is now stored.
			loadedNames = Parameters.Select(x => x.Name).ToList();
			foreach(var parameter in Parameters)
				parameter.IsNew = false;
		}
	}

	public class DatabaseParameter
	{
		public string Name { get; set; }
		public string Value { get; set; }
		public bool IsNew { get; set; }
	}
}
