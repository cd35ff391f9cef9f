// Stand-in for QS.Project.Journal.DataLoader: what a journal runs to get its rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NHibernate;
using QS.DomainModel.UoW;

namespace QS.Project.Journal.DataLoader
{
	/// <summary>Called on the UI thread after each loaded part: items = all rows so far, the new ones from index addedSince.</summary>
	public delegate void PostLoadProcessing(IList items, uint addedSince);

	public interface IDataLoader
	{
		PostLoadProcessing PostLoadProcessingFunc { get; set; }
	}

	public interface IDataLoader<TNode> : IDataLoader
	{
		/// <summary>Loads the rows on the calling thread, handing each part (page) to onPage; stops when token is cancelled.
		/// limit: at most that many rows (0: all).</summary>
		void Load(CancellationToken token, int limit, Action<IList<TNode>> onPage);
	}

	/// <summary>Runs a QueryOver (transformed to TNode) in a unit of work of its own; PageSize &gt; 0 loads page after page.</summary>
	public class ThreadDataLoader<TNode> : IDataLoader<TNode>
	{
		readonly IUnitOfWorkFactory unitOfWorkFactory;
		Func<IUnitOfWork, IQueryOver> query;

		public ThreadDataLoader(IUnitOfWorkFactory unitOfWorkFactory) { this.unitOfWorkFactory = unitOfWorkFactory; }

		public int PageSize { get; set; }
		public PostLoadProcessing PostLoadProcessingFunc { get; set; }

		/// <summary>The query of the journal (one per loader; a second call replaces it).</summary>
		public void AddQuery<TRoot>(Func<IUnitOfWork, IQueryOver<TRoot>> query) => this.query = uow => query(uow);

		public void Load(CancellationToken token, int limit, Action<IList<TNode>> onPage)
		{
			var size = limit > 0 && (PageSize <= 0 || limit < PageSize) ? limit : PageSize;
			using(var uow = unitOfWorkFactory.Create()) {
				for(int offset = 0; !token.IsCancellationRequested; offset += size) {
					var criteria = query(uow).RootCriteria;
					if(size > 0)
						criteria.SetFirstResult(offset).SetMaxResults(size);
					var rows = criteria.List<TNode>();
					onPage(rows);
					if(size <= 0 || rows.Count < size || (limit > 0 && offset + size >= limit))
						return;
				}
			}
		}
	}

	/// <summary>Rows from a function (run off the UI thread); it returns null when cancelled.</summary>
	public class AnyDataLoader<TNode> : IDataLoader<TNode>
	{
		readonly Func<CancellationToken, IList<TNode>> getNodes;

		public AnyDataLoader(Func<CancellationToken, IList<TNode>> getNodes) { this.getNodes = getNodes; }

		public PostLoadProcessing PostLoadProcessingFunc { get; set; }

		public void Load(CancellationToken token, int limit, Action<IList<TNode>> onPage)
		{
			var nodes = getNodes(token);
			if(nodes != null && !token.IsCancellationRequested)
				onPage(limit > 0 ? nodes.Take(limit).ToList() : nodes);
		}
	}
}
