/*
 * Holds the telemetry summary filter. Choosing a product reloads that product's version list from
 * the repository and clears both version bounds. Each bound's text is parsed into a Version that
 * the journal compares against, and a bound that is empty or does not parse is flagged with a red
 * colour. BeginTime and EndTime are optional date bounds.
 */
using System;
using System.Collections.Generic;
using QS.Project.Journal;
using Insider.Repository.Usage;
using QS.DomainModel.Entity;
using QS.DomainModel.UoW;
using QS.Journal;
using System.Linq;

namespace Insider.Journal.ViewModels.Usage
{
	public class TelemetrySummaryFilterViewModel : JournalFilterViewModelBase<TelemetrySummaryFilterViewModel>
	{
		private readonly TelemetryRepository telemetryRepository;
		string product;
		string versionStart;
		string versionEnd;
		Version versionStartParsed;
		Version versionEndParsed;
		DateTime? beginTime;
		DateTime? endTime;

		public TelemetrySummaryFilterViewModel(IJournalViewModel journalViewModel, TelemetryRepository telemetryRepository, IUnitOfWorkFactory unitOfWorkFactory = null) : base(journalViewModel, unitOfWorkFactory)
		{
			this.telemetryRepository = telemetryRepository ?? throw new ArgumentNullException(nameof(telemetryRepository));
		}

		/// <summary>
		/// Expression-bodied, so every read runs a new repository query.
		/// </summary>
		public IList<string> Products => telemetryRepository.GetProductsNames(UoW);
		/// <summary>
		/// Stays null until a product is first set.
		/// </summary>
		public IList<string> Versions { get; private set; }

		/// <summary>
		/// Version pickers are enabled only while a product is chosen.
		/// </summary>
		public bool SensitiveVersion => !String.IsNullOrEmpty(Product);

		public virtual string Product {
			get => product;
			set {
				// The body runs only when SetField reports a change, so setting the same product
				// again neither reloads nor clears the bounds.
				if(SetField(ref product, value, () => Product)) {
					// Sorted by parsed Version rather than by string, so "1.10" comes after "1.9";
					// a stored version string that does not parse sorts first.
					Versions = telemetryRepository.GetProductVersions(UoW, Product).OrderBy(x => Version.TryParse(x, out var parsed) ? parsed : null).ToList();
					OnPropertyChanged(() => SensitiveVersion);
					OnPropertyChanged(() => Versions);
					// Clearing both bounds also sets their parsed values to null, because TryParse
					// fails on null, so both bounds turn red after a product change.
					VersionStart = null;
					VersionEnd = null;
				}
			}
		}

		public virtual string VersionStart {
			get => versionStart;
			set {
				if(SetField(ref versionStart, value, () => VersionStart)) {
					// For example, "1.2" becomes Version 1.2, while "abc" or an empty string
					// leaves the parsed value null.
					if(Version.TryParse(VersionStart, out var version)) {
						VersionStartParsed = version;
					}
					else {
						VersionStartParsed = null;
					}
				}
			}
		}

		public virtual string VersionEnd {
			get => versionEnd;
			set {
				if(SetField(ref versionEnd, value, () => VersionEnd)) {
					if(Version.TryParse(VersionEnd, out var version)) {
						VersionEndParsed = version;
					}
					else {
						VersionEndParsed = null;
					}
				}
			}
		}

		/// <summary>
		/// Raises VersionStartColor whenever the parsed value changes, so the colour follows the
		/// text.
		/// </summary>
		[PropertyChangedAlso(nameof(VersionStartColor))]
		public Version VersionStartParsed {
			get => versionStartParsed;
			set => SetField(ref versionStartParsed, value);
		}

		[PropertyChangedAlso(nameof(VersionEndColor))]
		public Version VersionEndParsed {
			get => versionEndParsed;
			set => SetField(ref versionEndParsed, value);
		}

		/// <summary>
		/// A null colour leaves the default look; "red" marks a bound that is missing or does not
		/// parse.
		/// </summary>
		public string VersionStartColor => VersionStartParsed == null ? "red" : null;
		public string VersionEndColor => VersionEndParsed == null ? "red" : null;

		/// <summary>
		/// The journal includes the whole EndTime day, while BeginTime is compared as given.
		/// </summary>
		public virtual DateTime? BeginTime {
			get => beginTime;
			set => SetField(ref beginTime, value);
		}

		public virtual DateTime? EndTime {
			get => endTime;
			set => SetField(ref endTime, value);
		}
	}
}
