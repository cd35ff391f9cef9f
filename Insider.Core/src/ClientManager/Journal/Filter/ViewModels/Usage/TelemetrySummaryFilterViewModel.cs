/*
 * Holds the filter state for a telemetry summary journal, keyed by product name and by a version
 * range typed as text. Product names come from the repository on every read of Products, while the
 * version list is loaded only when Product actually changes and is then kept in Versions. Each
 * version bound is stored both as its text and as a parsed Version, and the matching color
 * property marks text that fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Project.Journal;
using Insider.Repository.Usage;

namespace ClientManager.Journal.Filter.ViewModels.Usage
{
	public class TelemetrySummaryFilterViewModel : JournalFilterViewModelBase<TelemetrySummaryFilterViewModel>
	{
		readonly TelemetryRepository telemetryRepository;

		public TelemetrySummaryFilterViewModel(JournalViewModelBase journalViewModel, TelemetryRepository telemetryRepository, IUnitOfWorkFactory unitOfWorkFactory = null) : base(journalViewModel, unitOfWorkFactory)
		{
			this.telemetryRepository = telemetryRepository ?? throw new ArgumentNullException(nameof(telemetryRepository));
		}

		public IList<string> Products => telemetryRepository.GetProductsNames(UoW);

		/// <summary>
		/// Set only by the Product setter, so it stays null until a product is first chosen.
		/// </summary>
		public IList<string> Versions { get; private set; }

		public bool SensitiveVersion => !string.IsNullOrEmpty(Product);

		private string product;
		public virtual string Product {
			get => product;
			set {
				if(SetField(ref product, value)) {
					// Sorted by parsed Version; a name that is not a dotted numeric version
					// sorts first.
					Versions = telemetryRepository.GetProductVersions(UoW, Product)
						.OrderBy(x => Version.TryParse(x, out var parsed) ? parsed : null)
						.ToList();
					// Raised by hand because Versions has a private auto-setter that sends no
					// notice, and SensitiveVersion is derived from Product.
					OnPropertyChanged(nameof(SensitiveVersion));
					OnPropertyChanged(nameof(Versions));
					// Both bounds are cleared because the old text belonged to the previous
					// product; this also sets their parsed values to null.
					VersionStart = null;
					VersionEnd = null;
				}
			}
		}

		private string versionStart;
		public virtual string VersionStart { 
			get => versionStart;
			set {
				if(SetField(ref versionStart, value)) {
					if (Version.TryParse(VersionStart, out Version parsed)) 
						VersionStartParsed = parsed;
					else
						VersionStartParsed = null;
				}
			}
		}

		private string versionEnd;
		public virtual string VersionEnd {
			get => versionEnd;
			set {
				if(SetField(ref versionEnd, value)) {
					if (Version.TryParse(VersionEnd, out Version parsed)) 
						VersionEndParsed = parsed;
					else
						VersionEndParsed = null;
				}
			}
		}

		private Version versionStartParsed;

		[PropertyChangedAlso(nameof(VersionStartColor))]
		public Version VersionStartParsed {
			get => versionStartParsed;
			set => SetField(ref versionStartParsed, value);
		}

		private Version versionEndParsed;

		[PropertyChangedAlso(nameof(VersionEndColor))]
		public Version VersionEndParsed {
			get => versionEndParsed;
			set => SetField (ref versionEndParsed, value);
		}

		/// <summary>
		/// Red marks a bound that is empty or does not parse, and null keeps the default color.
		/// Both bounds show red at the start and again after each product change, until valid text
		/// is entered.
		/// </summary>
		public string VersionStartColor => VersionStartParsed == null ? "red" : null;
		public string VersionEndColor => VersionEndParsed == null ? "red" : null;

		private DateTime? beginTime;
		public virtual DateTime? BeginTime {
			get => beginTime;
			set => SetField(ref beginTime, value);
		}

		private DateTime? endTime;
		public virtual DateTime? EndTime {
			get => endTime;
			set => SetField(ref endTime, value);
		}
	}
}
