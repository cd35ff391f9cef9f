using System;
using System.Linq;
using System.Numerics;
using QS.DomainModel.Entity;
using QS.Serial.Encoding;

namespace Insider.Tools.Serial
{
	/// <summary>
	/// Reads back every field that SerialV1Generator, SerialV2Generator and SerialV3Generator write.
	/// A number whose checksum fails, or whose length does not fit its code version, is invalid and
	/// all its fields read as zero. Set Number before reading the other properties.
	/// </summary>
	public class PrivateSNDecoder : PropertyChangedBase
	{
		static readonly DateTime baseDate = new DateTime (2008, 7, 28);
		byte[] data;
		string number;

		[PropertyChangedAlso (nameof(ComponentsText))]
		public string Number {
			get { return number; }
			set {
				// Decoded before the change is announced, so listeners read the new fields.
				data = String.IsNullOrWhiteSpace (value) ? null : Base58Encoding.DecodeWithCheckSum (value);
				if (data != null && !FitsVersion (data))
					data = null;
				SetField (ref number, value);
			}
		}

		static bool FitsVersion(byte[] d)
		{
			switch (d.Length > 0 ? d[0] : 0) {
				case 1: return d.Length >= 8;
				case 2: return d.Length == 10 || d.Length == 12;
				case 3: return d.Length == 16 || d.Length == 18;
				default: return false;
			}
		}

		public bool IsValid => data != null;
		public byte CodeVersion => data?[0] ?? 0;
		public ushort ClientId => Word (1);
		public byte Instance => data?[3] ?? 0;
		public ushort Users => Word (4);
		public ushort Employees => CodeVersion == 3 ? Word (6) : (ushort)0;
		public DateTime RegisterDate => Day (CodeVersion == 3 ? 8 : 6);
		public byte ProductId => CodeVersion == 2 ? data[8] : CodeVersion == 3 ? data[10] : (byte)0;
		public byte EditionId => CodeVersion == 2 ? data[9] : CodeVersion == 3 ? data[11] : (byte)0;
		public uint PaidFeaturesFags => CodeVersion == 3 ? BitConverter.ToUInt32 (data, 12) : 0;

		/// <summary>
		/// Only version 2 and 3 numbers carry an expiry date, in their last two bytes when present.
		/// </summary>
		public DateTime? ExpiryDate => (CodeVersion == 2 && data.Length == 12) || (CodeVersion == 3 && data.Length == 18)
			? Day (data.Length - 2) : (DateTime?)null;

		/// <summary>
		/// Version 1 packs the product name as a base-27 number after the 8-byte header.
		/// </summary>
		string ProductName {
			get {
				if (CodeVersion != 1)
					return null;
				var value = new BigInteger (data.Skip (8).ToArray ());
				string name = "";
				for (; value > 0; value /= 27)
					name = "0abcdefghijklmnopqrstuvwxyz"[(int)(value % 27)] + name;
				return name;
			}
		}

		public string ComponentsText {
			get {
				if (!IsValid)
					return String.IsNullOrWhiteSpace (Number) ? String.Empty : "Номер некорректен";
				var text = $"Версия кода: {CodeVersion}\nКлиент: {ClientId}\nЭкземпляр: {Instance}\nПользователей: {Users}\nДата выпуска: {RegisterDate:d}";
				if (CodeVersion == 1)
					return text + $"\nПродукт: {ProductName}";
				text += $"\nПродукт: {ProductId}\nРедакция: {EditionId}";
				if (CodeVersion == 3)
					text += $"\nСотрудников: {Employees}\nПлатные функции: {PaidFeaturesFags:X}";
				return ExpiryDate.HasValue ? text + $"\nДействует до: {ExpiryDate:d}" : text;
			}
		}

		ushort Word(int at) => data == null ? (ushort)0 : BitConverter.ToUInt16 (data, at);
		DateTime Day(int at) => baseDate.AddDays (Word (at));
	}
}
