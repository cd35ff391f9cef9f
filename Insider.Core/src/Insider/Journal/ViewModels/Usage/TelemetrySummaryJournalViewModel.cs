/*
 * Shows telemetry grouped by action rather than by row. GetNodes narrows Telemetry rows by the
 * filter and search values, then folds each row's CounterDic into one node per action key. Each
 * node holds totals, a count of rows and tallies per IP address and per OS, and the list is sorted
 * by TotalCount, highest first. The IP and OS buttons show the tallies of the first selected node
 * in a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Insider.Repository.Usage;
using NHibernate.Criterion;
using QS.Dialog;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Usage;
using QS.Journal;
using QS.Journal.Actions;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Journal.DataLoader;
using Autofac;

namespace Insider.Journal.ViewModels.Usage
{
	public class TelemetrySummaryJournalViewModel : UowJournalViewModelBase<TelemetrySummaryJournalNode>
	{
		readonly IInteractiveService interactiveService;

		public TelemetrySummaryFilterViewModel Filter { get; private set; }

		public TelemetrySummaryJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			IInteractiveService interactiveService,
			INavigationManager navigation,
			IEntityChangeWatcher changeWatcher,
			ILifetimeScope autofacScope) : base(unitOfWorkFactory, navigation, changeWatcher)
		{
			this.interactiveService = interactiveService ?? throw new ArgumentNullException(nameof(interactiveService));

			Title = "Телеметрия";

			// The loader calls GetNodes with a cancellation token.
			DataLoader = new AnyDataLoader<TelemetrySummaryJournalNode>(GetNodes);

			// This journal is passed as the IJournalViewModel argument for the filter. The filter
			// is kept both as JournalFilter and as the typed Filter that GetNodes reads.
			JournalFilter = Filter = autofacScope.Resolve<TelemetrySummaryFilterViewModel>(new TypedParameter(typeof(IJournalViewModel), this));
			// CreateNodeActions reads ButtonActionsViewModel, so it has to run after
			// CreateButtonActionsViewModel.
			CreateButtonActionsViewModel();
			CreateNodeActions();
		}

		protected void CreateNodeActions()
		{
			ButtonJournalActionsViewModel<TelemetrySummaryJournalNode> actionsButtons = ButtonActionsViewModel;

			// Both buttons are always visible and enabled only when at least one row is selected.
			// With several rows selected, only the first is shown.
			actionsButtons.AddAction("IP", selected => ShowIp(selected.Cast<object>().ToArray()), selected => selected.Any(), selected => true);
			actionsButtons.AddAction("OS", selected => ShowOS(selected.Cast<object>().ToArray()), selected => selected.Any(), selected => true);

			AddRefreshButton();
		}

		private void ShowIp(object[] nodes)
		{
			// Addresses are listed by row count, highest first, one "key - count" line each.
			var uniqIP = 
				((TelemetrySummaryJournalNode)nodes.First()).UniqIP
				.OrderByDescending(x => x.Value)
				.Select(x => $"{x.Key} - {x.Value}");
			string message = string.Join("\n", uniqIP);
			interactiveService.ShowMessage(ImportanceLevel.Info, message, "IP адреса");
		}

		private void ShowOS(object[] nodes)
		{
			var uniqOS = 
				((TelemetrySummaryJournalNode)nodes.First()).UniqOS
				.OrderByDescending(x => x.Value)
				.Select(x => $"{x.Key} - {x.Value}");
			string message = string.Join("\n", uniqOS);
			interactiveService.ShowMessage(ImportanceLevel.Info, message, "Операционные системы");
		}

		IList<TelemetrySummaryJournalNode> GetNodes(System.Threading.CancellationToken cancellation)
		{
			Telemetry telemetryAlias = null;
			var telemetryQuery = UoW.Session.QueryOver(() => telemetryAlias);

			if(!string.IsNullOrWhiteSpace(Filter.Product)) {
				telemetryQuery.Where(o => o.Product == Filter.Product);
			}

			// Bounds are applied by picking, from the product's known version strings, those that
			// fall inside the range as Version values, then matching with IN. For example, with
			// versions 1.8, 1.9 and 1.10 and a start of 1.9, the list is 1.9 and 1.10.
			if(Filter.VersionStartParsed != null || Filter.VersionEndParsed != null) {
				var versions =
					Filter.Versions
					.Where(x => Filter.VersionStartParsed == null || Version.Parse(x) >= Filter.VersionStartParsed)
					.Where(x => Filter.VersionEndParsed == null || Version.Parse(x) <= Filter.VersionEndParsed)
					.ToList();

				telemetryQuery.Where(x => x.Version.IsIn(versions));
			}

			if(Filter.BeginTime != null) {				
				telemetryQuery.Where(x => x.LastUpdate >= Filter.BeginTime.Value);
			}

			if(Filter.EndTime != null) { 
				// Adding a day and using < includes the whole end day: an EndTime at midnight of
				// day D keeps rows before midnight of D+1.
				telemetryQuery.Where(x => x.LastUpdate < Filter.EndTime.Value.AddDays(1));
			}

			// Each search value adds a separate LIKE on the whole Counter text, and all of them
			// must match.
			if(Search?.SearchValues != null) {
				foreach(string search in Search.SearchValues) {
					telemetryQuery.Where(x => x.Counter.IsLike(search, MatchMode.Anywhere));
				}
			}

			IList<Telemetry> telemetryItems = telemetryQuery.List();
			List<TelemetrySummaryJournalNode> result = new List<TelemetrySummaryJournalNode>();

			foreach(var item in telemetryItems) {
				foreach(var action in item.CounterDic) {
					// On cancellation the method returns null rather than a partial list.
					if(cancellation.IsCancellationRequested) {
						return null;
					}

					// The query matched the row's whole Counter text, so within a row only keys
					// containing every search value are kept. With a search of "save", "file_save"
					// is kept and "open" from the same row is skipped.
					if(Search?.SearchValues != null && !Search.SearchValues.All(text => action.Key.Contains(text))) {
						continue;
					}

					// Linear lookup, so each counter entry scans every node found so far.
					TelemetrySummaryJournalNode node = result.Find(x => x.Action == action.Key);

					if(node == null) {
						node = new TelemetrySummaryJournalNode { Action = action.Key };
						result.Add(node);
					}

					// SessionUsed counts rows containing the action and TotalCount sums its
					// counts. The IP and OS maps count rows per address or system.
					node.SessionUsed++;
					node.TotalCount += action.Value;
					if(!String.IsNullOrEmpty(item.IpAddress)) {
						if(!node.UniqIP.ContainsKey(item.IpAddress)) {
							node.UniqIP.Add(item.IpAddress, 0);
						}
						node.UniqIP[item.IpAddress]++;
					}

					if(!String.IsNullOrWhiteSpace(item.OS)) {
						if(!node.UniqOS.ContainsKey(item.OS)) {
							node.UniqOS.Add(item.OS, 0);
						}
						node.UniqOS[item.OS]++;
					}					
				}
			}

			// Comparing y to x gives descending order.
			result.Sort((x, y) => y.TotalCount.CompareTo(x.TotalCount));
			return result;
		}
	}

	/// <summary>
	/// One aggregated action across the loaded telemetry rows.
	/// </summary>
	public class TelemetrySummaryJournalNode
	{
		public int Id { get; set; }

		public string Action { get; set; }
		public int TotalCount { get; set; }
		public int SessionUsed { get; set; }

		/// <summary>
		/// The average count per row using the action: a TotalCount of 12 over a SessionUsed of 4
		/// gives 3. Nodes built by GetNodes always have a SessionUsed of at least 1.
		/// </summary>
		public float AvgCount => (float)TotalCount / SessionUsed;

		/// <summary>
		/// Keys are IP strings or OS names, and values are the number of rows containing the action
		/// for that key.
		/// </summary>
		public Dictionary<string, int> UniqIP = new Dictionary<string, int>();
		public Dictionary<string, int> UniqOS = new Dictionary<string, int>();
	}
}
