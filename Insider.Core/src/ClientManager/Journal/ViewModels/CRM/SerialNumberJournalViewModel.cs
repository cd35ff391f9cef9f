/*
 * Lists serial numbers with their client's name, newest id first, and adds details decoded from
 * each number. The constructor stores the decoder, loads all products once through the journal's
 * UoW, registers PostLoadProcessing as the data loader's post-load hook and adds a popup action
 * for duplicating a serial number. After each load, PostLoadProcessing runs the shared decoder
 * over the newly added rows only and fills users, employees and the edition name from the cached
 * products. Duplicating opens a new SerialNumberViewModel in create mode and copies the selected
 * record into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QS.Project.Journal;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Navigation;
using QS.DomainModel.NotifyChange;
using QS.Project.Domain;
using QS.Project.Services;
using QS.Permissions;
using QS.Project.Journal.DataLoader;
using NHibernate;
using NHibernate.Transform;
using BRAVEBEX.Inside.Domain.CRM;
using BRAVEBEX.Inside.Domain.Production;
using Insider.Tools.Serial;
using Insider.Repository.Production;

namespace ClientManager.Journal.ViewModels.CRM
{
	public class SerialNumberJournalViewModel : EntityJournalViewModelBase<SerialNumber, Insider.ViewModels.CRM.SerialNumberViewModel, SerialNumberJournalNode>
	{
		/// <summary>
		/// The decoder holds state that every row shares: a row's Number is assigned first and the
		/// decoded properties are read afterwards, so rows must be decoded one at a time.
		/// </summary>
		readonly PrivateSNDecoder decoder;

		/// <summary>
		/// The products are loaded once in the constructor. Products or editions changed after the
		/// journal opens are not seen when edition names are resolved.
		/// </summary>
		private readonly IList<Product> products;

		public SerialNumberJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory, INavigationManager navigationManager, 
			IEntityChangeWatcher changeWatcher,
			PrivateSNDecoder decoder,
			ProductRepository productRepository,
			IDeleteEntityService deleteEntityService = null,
			ICurrentPermissionService currentPermissionService = null)
			: base(unitOfWorkFactory, navigationManager, changeWatcher, deleteEntityService, currentPermissionService)
		{
			this.decoder = decoder ?? throw new ArgumentNullException(nameof(decoder));
			products = productRepository.GetProducts(UoW);
			// The loader calls this after each load, passing the rows loaded so far and how many
			// were present before the load.
			DataLoader.PostLoadProcessingFunc = new PostLoadProcessing(PostLoadProcessing);
			CreatePopupActions();
		}

		protected override IQueryOver<SerialNumber> ItemsQuery(IUnitOfWork uow)
		{
			SerialNumber serialNumberAlias = null;
			Client clientAlias = null;

			// The left join keeps serial numbers that have no client; their Name comes back null.
			var query = uow.Session.QueryOver(() => serialNumberAlias)
			.Left.JoinAlias(x => x.Client, () => clientAlias);

			// Client name can be searched only because of the clientAlias join above.
			query.Where(GetSearchCriterion(
				() => serialNumberAlias.Id,
				() => serialNumberAlias.Number,
				() => clientAlias.Name,
				() => serialNumberAlias.Comment
			));

			SerialNumberJournalNode resultAlias = null;

			// Users, Employees and Edition are not selected here. PostLoadProcessing fills them
			// later; they stay 0 or null when the decoder reports the number invalid.
			query.SelectList(list => list
					.Select(x => x.Id).WithAlias(() => resultAlias.Id)
					.Select(x => x.Number).WithAlias(() => resultAlias.Number)
					.Select(x => x.Recall).WithAlias(() => resultAlias.Recall)
					.Select(x => x.ActiveUntil).WithAlias(() => resultAlias.ActiveUntil)
					.Select(x => clientAlias.Name).WithAlias(() => resultAlias.Name)
					.Select(x => x.Comment).WithAlias(() => resultAlias.Comment)
					)
			    .OrderBy(x => x.Id).Desc
			    .TransformUsing(Transformers.AliasToBean<SerialNumberJournalNode>())
					;

			return query;
		}

		void PostLoadProcessing(IList items, uint addedSince)
		{
			// Skip passes over the rows that were already handled. With 150 items and addedSince
			// 100, only the last 50 are decoded.
			foreach(var node in items.Cast<SerialNumberJournalNode>().Skip((int)addedSince)) {
				decoder.Number = node.Number;
				if(decoder.IsValid) {
					node.Users = decoder.Users;
					node.Employees = decoder.Employees;
					// The product is found by the decoded ProductId, then the edition inside it by
					// EditionId. If either is not found, the null-conditional operators leave
					// Edition null.
					node.Edition = products.FirstOrDefault(x => x.Id == decoder.ProductId)?.Editions.FirstOrDefault(x => x.Id == decoder.EditionId)?.Name;
				}
			}
		}


		protected override void CreatePopupActions ()
		{
			// The action is offered only when exactly one row is selected, and it is always
			// sensitive.
			PopupActionsList.Add (
				new JournalAction ("Создать дубликат серийного номера",
					(arg) => arg.Length == 1,
					(arg) => true,
					CopySerialNumber
				)
			);
		}
			
		void CopySerialNumber (object[] nodes)
		{
			if (nodes.Length != 1) {
				return;
			}
			// A blank page is opened in create mode first. CopyFrom then loads the selected
			// record's data into it, so the copy becomes a new entity rather than an edit of the
			// original.
			var page = NavigationManager.OpenViewModel<Insider.ViewModels.CRM.SerialNumberViewModel, IEntityUoWBuilder>(
				this, EntityUoWBuilder.ForCreate ()
			);
			page.ViewModel.CopyFrom (nodes[0].GetId());
		}

	}
	public class SerialNumberJournalNode
	{
		public int Id { get; set; }
		public string Number { get; set; }
		public string Name { get; set; }
		public DateTime? ActiveUntil { get; set; }
		public bool Recall { get; set; }
		public ushort Users { get; set; }
		public ushort Employees { get; set; }
		public string Edition { get; set; }
		public string Comment { get; set; }
		/// <summary>
		/// Shows Recall as display text: "Да" when true, "Нет" when false.
		/// </summary>
		public string RecallText { get => Recall ? "Да" : "Нет"; }
		/// <summary>
		/// The checks run in order: no date gives null, a recalled number is gray whatever its
		/// date, a date of today or later is green, and an earlier date is red. For example, an
		/// unrecalled number that expired yesterday is red.
		/// </summary>
		public string ActiveUntilColor { get {
				if(ActiveUntil == null) return null;
				if(Recall) return "gray";
				if(ActiveUntil >= DateTime.Today) return "green";
				return "red";
			}
		}
	}
}
