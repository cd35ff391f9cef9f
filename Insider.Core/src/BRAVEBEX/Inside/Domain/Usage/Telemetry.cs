/*
 * Domain entity for one usage-telemetry record: its last update time, the product, OS and version
 * as plain strings, the sender's IP address and the per-action counts as JSON text. Setters notify
 * through SetField, and the counts are kept only as text and parsed on demand.
 */
using QS.DomainModel.Entity;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Usage
{
	[Appellative (Nominative = "телеметрия", Gender = GrammaticalGender.Feminine, NominativePlural = "телеметрия")]
	public class Telemetry : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		DateTime lastUpdate;

		[Display (Name = "Обновлено")]
		public virtual DateTime LastUpdate {
			get { return lastUpdate; }
			set { SetField (ref lastUpdate, value, () => LastUpdate); }
		}

		string product;

		[Display (Name = "Продукт")]
		public virtual string Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		string os;

		[Display (Name = "ОС")]
		public virtual string OS {
			get { return os; }
			set { SetField (ref os, value, () => OS); }
		}

		string version;

		[Display (Name = "Версия")]
		public virtual string Version {
			get { return version; }
			set { SetField (ref version, value, () => Version); }
		}

		string ipAddress;

		[Display (Name = "IP адрес")]
		public virtual string IpAddress {
			get { return ipAddress; }
			set { SetField (ref ipAddress, value, () => IpAddress); }
		}

		/// <summary>
		/// Counter is the only stored form of the counts. CounterDic parses it again on each read,
		/// so a blank Counter gives an empty dictionary and JSON that is not an object of integers
		/// makes it throw. Edits to the returned dictionary are not written back, so assign new
		/// JSON to Counter instead.
		/// </summary>
		string counter;

		[Display (Name = "Счётчики")]
		public virtual string Counter {
			get { return counter; }
			set { SetField (ref counter, value, () => Counter); }
		}

		/// <summary>
		/// Counter holds a JSON object of action names and counts, e.g. {"Открытие":3}.
		/// </summary>
		public virtual Dictionary<string, int> CounterDic => string.IsNullOrWhiteSpace (Counter)
			? new Dictionary<string, int> () : JsonSerializer.Deserialize<Dictionary<string, int>> (Counter);
	}
}
