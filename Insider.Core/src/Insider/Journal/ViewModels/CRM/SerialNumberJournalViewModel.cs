/*
 * Lists serial numbers in a journal and fills in details that are not stored as columns.
 * ItemsQuery builds one projected row per serial number with its client's name. After each load,
 * PostLoadProcessing runs the shared decoder over the new rows to set the user and employee counts
 * and the edition name. The edition is looked up in the product list read once in the constructor.
 * A node action opens a new serial number dialog filled from the single selected row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autofac;
using Insider.Repository.Production;
using Insider.Tools.Serial;
using Insider.ViewModels.CRM;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Criterion.Lambda;
using NHibernate.Transform;
using NLog;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using QS.Journal;
using QS.Journal.Search;
using QS.Permissions;
using QS.Project.Domain;
using QS.Project.Services;
using BRAVEBEX.Inside.Domain.Cloud;
using QS.Navigation;

namespace Insider.Journal.ViewModels.CRM
{
	public class SerialNumberJournalViewModel : EntityJournalViewModelBase<SerialNumber, SerialNumberViewModel, SerialNumberJournalNode>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// One decoder instance is reused for every row: setting Number changes what IsValid,
		/// Users, Employees, ProductId and EditionId return, so those reads must follow the
		/// assignment for the same row.
		/// </summary>
		private readonly PrivateSNDecoder decoder;
		/// <summary>
		/// Loaded once when the journal is created, so products or editions changed later are not
		/// seen by this journal.
		/// </summary>
		private readonly IList<Product> products;

		public SerialNumberJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory, 
			INavigationManager navigationManager,
			IEntityChangeWatcher changeWatcher, 
			PrivateSNDecoder decoder,
			ProductRepository productRepository,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null)
			: 
			base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			this.decoder = decoder ?? throw new ArgumentNullException(nameof(decoder));
			var stopwatch = Stopwatch.StartNew();
			products = productRepository.GetProducts(UoW);
			logger.Debug($"SerialNumberJournalViewModel: продукты и редакции загружены за {stopwatch.Elapsed.TotalMilliseconds:F0} мс, продуктов: {products.Count}.");
			// Every load now passes its rows through PostLoadProcessing, which is what gives
			// Users, Employees and Edition their values.
			DataLoader.PostLoadProcessingFunc = PostLoadProcessing;
		}

		protected override IQueryOver<SerialNumber> ItemsQuery(IUnitOfWork uow)
		{
			SerialNumber serialNumberAlias = null;
			Client clientAlias = null;

			// The left join keeps serial numbers that have no client, and their Name column comes
			// back null. The search text is matched against the Id, the number, the client name
			// and the comment.
			var query = uow.Session.QueryOver(() => serialNumberAlias)
				.Left.JoinAlias(x => x.Client, () => clientAlias)
				.Where(GetSearchCriterion(
					() => serialNumberAlias.Id,
					() => serialNumberAlias.Number,
					() => clientAlias.Name,
					() => serialNumberAlias.Comment
				));

			SerialNumberJournalNode resultAlias = null;
			return query.SelectList((list) => list
				.Select(x => x.Id).WithAlias(() => resultAlias.Id)
				.Select(x => x.Number).WithAlias(() => resultAlias.Number)
				.Select(x => x.Recall).WithAlias(() => resultAlias.Recall)
				.Select(x => x.ActiveUntil).WithAlias(() => resultAlias.ActiveUntil)
				.Select(x => x.SerialExpiryDate).WithAlias(() => resultAlias.SerialExpiry)
				.Select(() => clientAlias.Name).WithAlias(() => resultAlias.Name)
				.Select(x => x.Comment).WithAlias(() => resultAlias.Comment))
				.OrderBy(x => x.Id).Desc
				.TransformUsing(Transformers.AliasToBean<SerialNumberJournalNode>());
		}

		private void PostLoadProcessing(IList items, uint addedSince)
		{
			// Rows before index addedSince were handled by an earlier call, so only the newly
			// appended ones are decoded: with 150 rows and addedSince 100, rows 100 to 149.
			foreach (SerialNumberJournalNode item in items.Cast<SerialNumberJournalNode>().Skip((int)addedSince)) {
				decoder.Number = item.Number;
				// Rows whose number fails to decode keep Users and Employees at 0 and Edition
				// null.
				if (decoder.IsValid) {
					item.Users = decoder.Users;
					item.Employees = decoder.Employees;
					// Edition stays null when either the product id or the edition code has no
					// match in the cached list.
					item.Edition = products.FirstOrDefault(x => x.Id == decoder.ProductId)?.Editions.FirstOrDefault(x => x.CodeNumber == decoder.EditionId)?.Name;
				}
			}
		}

		protected override void CreateNodeActions()
		{
			base.CreateNodeActions();
			ButtonActionsViewModel.AddAction("Создать дубликат",
				selected => CopySerialNumber(selected.Cast<object>().ToArray()),
				selected => selected.Count() == 1
			);
		}

		void CopySerialNumber(object[] nodes)
		{
			// The action is enabled only for a single selection, and this repeats that check.
			if(nodes.Length != 1) {
				return;
			}
			// The dialog is opened for a new entity first, then told to copy the selected serial
			// number's data into it.
			var dlg = NavigationManager.OpenViewModel<SerialNumberViewModel, IEntityUoWBuilder>(this, EntityUoWBuilder.ForCreate());
			dlg.ViewModel.CopyFrom(nodes[0].GetId());
		}
	}

	public class SerialNumberJournalNode
	{
		public int Id { get; set; }
		public string Number { get; set; }
		public string Name { get; set; }
		public DateTime? ActiveUntil { get; set; }
		public DateTime? SerialExpiry { get; set; }
		public bool Recall { get; set; }
		public ushort Users { get; set; }
		public ushort Employees { get; set; }
		public string Edition { get; set; }
		public string Comment { get; set; }

		/// <summary>
		/// A count of 0 is shown as the infinity sign.
		/// </summary>
		public string UsersText => Users == 0 ? "∞" : $"{Users}";
		public string EmployeesText => Employees == 0 ? "∞" : $"{Employees}";
		public string RecallText => Recall == false ? "Нет" : "Да";

		public string ActiveUntilText => ActiveUntil?.ToString("d");
		public string SerialExpiryText => SerialExpiry?.ToString("d");

		/// <summary>
		/// A null SerialExpiry compares as false, so only a recalled number or one that is already
		/// past its expiry is greyed.
		/// </summary>
		public string RowColor => (Recall || SerialExpiry < DateTime.Today) ? "gray" : "black";
		/// <summary>
		/// The checks run in order. ActiveUntil yesterday gives red unless the number is recalled.
		/// A null ActiveUntil gives black even when recalled, since that test comes first.
		/// </summary>
		public string ActiveUntilColor
		{
			get
			{
				if(ActiveUntil == null) {
					return "black";
				}
				if(Recall) {
					return "gray";
				}
				if(ActiveUntil >= DateTime.Today) {
					return "green";
				}
				return "red";
			}
		}
	}
}
