/*
 * Builds a usage summary from telemetry records and shows it as a journal with one row per action.
 * GetNodes reads the filter and search state on each load. It narrows the records in the database,
 * then splits each record's counter dictionary into per-action nodes with totals, session counts
 * and per-IP and per-OS tallies. The IP and OS actions show the tallies of the first selected node
 * as a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using ClientManager.Journal.Filter.ViewModels.Usage;
using NHibernate;
using NHibernate.Criterion;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.DomainModel.NotifyChange;
using QS.DomainModel.UoW;
using BRAVEBEX.Inside.Domain.Usage;
using QS.Navigation;
using QS.Project.Journal;
using QS.Project.Journal.DataLoader;
using QS.Services;

namespace ClientManager.Journal.ViewModels.Usage
{
	public class TelemetrySummaryJournalViewModel : UowJournalViewModelBase
	{
		readonly IInteractiveService interactiveService;
		public TelemetrySummaryFilterViewModel Filter { get; private set; }

		public TelemetrySummaryJournalViewModel(
			IUnitOfWorkFactory unitOfWorkFactory,
			IInteractiveService interactiveService,
			INavigationManager navigation,
			IEntityChangeWatcher changeWatcher,
			ILifetimeScope autofacScope
		) : base(unitOfWorkFactory, navigation, changeWatcher)
		{
			this.interactiveService = interactiveService ?? throw new ArgumentNullException(nameof(interactiveService));
			Title = "Телеметрия";
			DataLoader = new AnyDataLoader<TelemetrySummaryJournalNode>(GetNodes);
			// The filter is resolved with this journal passed as its parameter. It is stored both
			// as the base JournalFilter and as the typed Filter that GetNodes reads.
			JournalFilter = Filter = autofacScope.Resolve<TelemetrySummaryFilterViewModel>(new TypedParameter(typeof(JournalViewModelBase), this));
			
			// Both actions are enabled once any node is selected, but they only read the first
			// one.
			NodeActionsList.Add(new JournalAction("IP",
				selected => selected.Any(),
				selected => true,
				ShowIp
			));
			NodeActionsList.Add(new JournalAction("OS",
				selected => selected.Any(),
				selected => true,
				ShowOS
			));
		}

		void ShowIp(object[] nodes) {
			// Lines read "address - count" and are ordered by descending count.
			var ips = ((nodes.First() as TelemetrySummaryJournalNode).UniqIP).OrderByDescending(x => x.Value).Select(x => $"{x.Key} - {x.Value}");
			var text = string.Join("\n", ips);
			interactiveService.ShowMessage(ImportanceLevel.Info, text, "IP адреса");
		}
		
		void ShowOS(object[] nodes) {
			var os = ((nodes.First() as TelemetrySummaryJournalNode).UniqOS).OrderByDescending(x => x.Value).Select(x => $"{x.Key} - {x.Value}");
			var text = string.Join("\n", os);
			interactiveService.ShowMessage(ImportanceLevel.Info, text, "Операционные системы");
		}
		
		IList<TelemetrySummaryJournalNode> GetNodes(CancellationToken cancellation) {
			Telemetry telemetryAlias = null;

			var requestQuery = UoW.Session.QueryOver<Telemetry>(() => telemetryAlias);
				
			// Product matching is exact equality and is skipped when the box is blank.
			if(!String.IsNullOrWhiteSpace(Filter.Product)) {
				requestQuery.Where(o => o.Product == Filter.Product);
			}
			// The bounds are applied to the known version strings rather than in SQL, so Version
			// compares them numerically: with bounds 1.2 and 1.10, "1.9" passes, though as text it
			// sorts after "1.10".
			if(Filter.VersionStartParsed != null || Filter.VersionEndParsed != null) {
				var versions = Filter.Versions.Where(x => Filter.VersionStartParsed == null || Version.Parse(x) >= Filter.VersionStartParsed)
				                            .Where(x => Filter.VersionEndParsed == null || Version.Parse(x) <= Filter.VersionEndParsed).ToList();
				requestQuery.Where(x => x.Version.IsIn(versions));
			}
			if(Filter.BeginTime != null) requestQuery.Where(x => x.LastUpdate >= Filter.BeginTime.Value);
			// The end date counts as a whole day, so an end of the 10th at midnight keeps records
			// up to the 11th at midnight.
			if(Filter.EndTime != null) requestQuery.Where(x => x.LastUpdate < Filter.EndTime.Value.AddDays(1));
			if(Search?.SearchValues != null) foreach(var search in Search.SearchValues) {
					requestQuery.Where(x => x.Counter.IsLike(search, MatchMode.Anywhere));
				}
			
			var dbValues = requestQuery.List();
			var result = new List<TelemetrySummaryJournalNode>();
			foreach(Telemetry telemetry in dbValues) {
				foreach(var action in telemetry.CounterDic) {
					if(cancellation.IsCancellationRequested)
						return null;
					if(Search?.SearchValues != null && !Search.SearchValues.All(text => action.Key.Contains(text)))
						continue;
					// Nodes are found by action name with a linear search, so every action key
					// maps to exactly one node.
					var node = result.Find(x => x.Action == action.Key);
					if(node == null) {
						node = new TelemetrySummaryJournalNode {
							Action = action.Key,
						};
						result.Add(node);
					}
					// SessionUsed counts telemetry records containing the action, while TotalCount
					// sums its counter values: two records with 3 and 5 give 2 sessions and 8
					// uses.
					node.SessionUsed++;
					node.TotalCount += action.Value;
					if (!String.IsNullOrEmpty(telemetry.IpAddress)) {
						// The count for an address is the number of records with this action that
						// came from it.
						if(!node.UniqIP.ContainsKey(telemetry.IpAddress)) node.UniqIP.Add(telemetry.IpAddress, 0);
						node.UniqIP[telemetry.IpAddress]++;
					}

					if (!String.IsNullOrWhiteSpace(telemetry.OS)) {
						if(!node.UniqOS.ContainsKey(telemetry.OS)) node.UniqOS.Add(telemetry.OS, 0);
						node.UniqOS[telemetry.OS]++;
					}
				}
			}
			// The most-used actions come first.
			result.Sort((x, y) => y.TotalCount.CompareTo(x.TotalCount));
			return result;
		}
	}

	public class TelemetrySummaryJournalNode {
		public int Id { get; set; }
		public string Action { get; set; }
		public int TotalCount { get;set; }
		public int SessionUsed { get; set; }
		/// <summary>
		/// For example, a total of 8 over 2 sessions gives 4. GetNodes creates a node only together
		/// with its first session, so SessionUsed is at least 1 there.
		/// </summary>
		public float AvgCount { get { return (float)TotalCount / SessionUsed; } }
		public Dictionary<string, int> UniqIP = new Dictionary<string, int>();
		public Dictionary <string,int> UniqOS = new Dictionary<string, int>();
	}
}
