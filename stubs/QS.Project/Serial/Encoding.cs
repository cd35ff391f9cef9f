// Stand-in for QS.Serial.Encoding: Base58 with a checksum, hyphen grouping, and the open part of a serial number.
using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using QS.DomainModel.Entity;

namespace QS.Serial.Encoding
{
	public static class Base58Encoding
	{
		const string Digits = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";
		const int CheckSumSize = 4;

		public static string Encode(byte[] data)
		{
			var value = new BigInteger(data, isUnsigned: true, isBigEndian: true);
			var res = "";
			while(value > 0) {
				res = Digits[(int)(value % 58)] + res;
				value /= 58;
			}
			return new string('1', data.TakeWhile(b => b == 0).Count()) + res;
		}

		/// <summary>Null when the text holds a character outside the alphabet.</summary>
		public static byte[] Decode(string text)
		{
			BigInteger value = 0;
			foreach(char c in text) {
				int index = Digits.IndexOf(c);
				if(index < 0)
					return null;
				value = value * 58 + index;
			}
			var body = value.IsZero ? new byte[0] : value.ToByteArray(isUnsigned: true, isBigEndian: true);
			return new byte[text.TakeWhile(c => c == '1').Count()].Concat(body).ToArray();
		}

		/// <summary>Data followed by the first 4 bytes of its double SHA-256, in Base58.</summary>
		public static string EncodeWithCheckSum(byte[] data) => Encode(ArrayHelpers.ConcatArrays(data, CheckSum(data)));

		/// <summary>The data of EncodeWithCheckSum's text (hyphens are skipped), or null when the text or its checksum is bad.</summary>
		public static byte[] DecodeWithCheckSum(string text)
		{
			var all = Decode((text ?? String.Empty).Replace("-", "").Trim());
			if(all == null || all.Length < CheckSumSize)
				return null;
			var data = all.Take(all.Length - CheckSumSize).ToArray();
			return CheckSum(data).SequenceEqual(all.Skip(data.Length)) ? data : null;
		}

		static byte[] CheckSum(byte[] data) => SHA256.HashData(SHA256.HashData(data)).Take(CheckSumSize).ToArray();
	}

	public static class SerialCommon
	{
		/// <summary>Groups of 5 characters joined by '-'.</summary>
		public static string AddHyphens(string text)
			=> String.Join("-", Enumerable.Range(0, (text.Length + 4) / 5).Select(i => text.Substring(i * 5, Math.Min(5, text.Length - i * 5))));
	}

	public static class ArrayHelpers
	{
		public static byte[] ConcatArrays(byte[] first, byte[] second) => first.Concat(second).ToArray();
	}

	/// <summary>Reads the open part of a serial number: code version, client, instance and users (bytes 0–5 of every version).</summary>
	public class SerialNumberEncoder : PropertyChangedBase
	{
		string number;
		[PropertyChangedAlso(nameof(ComponentsText))]
		public string Number {
			get => number;
			set => SetField(ref number, value);
		}

		public string ComponentsText {
			get {
				if(String.IsNullOrWhiteSpace(Number))
					return String.Empty;
				var data = Base58Encoding.DecodeWithCheckSum(Number);
				if(data == null || data.Length < 6)
					return "Номер некорректен";
				return $"Версия кода: {data[0]}\nКлиент: {BitConverter.ToUInt16(data, 1)}\nЭкземпляр: {data[3]}\nПользователей: {BitConverter.ToUInt16(data, 4)}";
			}
		}
	}
}
