using System;
using System.Linq;
using System.Numerics;

namespace Insider.Tools.Serial
{
	/// <summary>
	/// Usage:
	/// 1. Generate a string with custom digits (e.g., alpha-numeric, digits, etc)
	///	   string xyz = BaseXEncoding.Encode(data, digits)
	/// 
	/// 2. Decode a string with custom digits
	///	   byte[] data = BaseXEncoding.Decode(xyz, digits)
	/// </summary>
	public static class BaseXEncoding
	{
		public static string Encode(byte[] data, string digitsDictionary)
		{
			BigInteger value = 0;

			for(int i = 0; i < data.Length; ++i)
				value = value * 256 + data[i];

			string res = "";
			while(value > 0)
			{
				int remainder = (int)(value % digitsDictionary.Length);
				value /= digitsDictionary.Length;
				res = digitsDictionary[remainder] + res;
			}
			// Each leading zero byte becomes a '1', because the number loses leading zeros; this
			// relies on '1' being the alphabet's zero digit.
			for(int i = 0; i < data.Length && data[i] == 0; ++i)
				res = '1' + res;
			return res;
		}

		public static byte[] Decode(string s, string digitsDictionary)
		{
			BigInteger value = 0;
			for(int i = 0; i < s.Length; ++i)
			{
				int index = digitsDictionary.IndexOf(s[i]);
				if(index < 0)
					throw new FormatException(string.Format("Invalid BaseX character `{0}` at position {1}", s[i], i));
				value = value * digitsDictionary.Length + index;
			}

			int zeros = s.TakeWhile(c => c == '1').Count();
			var bytes = Enumerable.Repeat<byte>(0, zeros)
				.Concat(value.ToByteArray().Reverse().SkipWhile(b => b == 0));
			return bytes.ToArray();
		}
	}
}
