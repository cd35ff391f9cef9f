/*
 * Builds a version-1 serial number from client, edition, user-count, date and product-name fields,
 * and re-encodes it on every read of Number. Number packs the numeric fields into eight bytes and
 * appends the product name packed as a base-27 integer. It then passes the bytes through
 * Base58Encoding.EncodeWithCheckSum and SerialCommon.AddHyphens. Reading Number also refreshes
 * ProductBytes, EncodingBytes and ProductHasInvalidChar, so those values hold only after Number
 * has been read.
 */
using System;
using System.Numerics;
using QS.Serial.Encoding;
namespace Insider.Tools.Serial
{
	public class SerialV1Generator : QS.DomainModel.Entity.PropertyChangedBase
	{
		byte codeVersion = 1; //Контрольная цифра
		ushort clientId;  //ID отдела 
		byte instance = 1; //Номер редакции
		DateTime createDate = DateTime.Today; //Дата выпуска в формате, DD.MM.YYYY (2Byte).
		string product = string.Empty; //Название продукта (N Bytes)Serial <Контрольная цифра> <ID отдела> <Номер редакции> <Дата выпуска> <Название продукта> <Серийный номер>
		bool productHasInvalidChar;
		ushort users;

		/// <summary>
		/// Byte counts from the last read of Number; zero until then.
		/// </summary>
		int encodingBytes;
		public int EncodingBytes {
			get{ return encodingBytes; }
		}
		int productBytes;
		public int ProductBytes {
			get{ return productBytes; }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual byte CodeVersion {
			get { return codeVersion; }
			set { SetField (ref codeVersion, value, () => CodeVersion); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual ushort ClientId {
			get { return clientId; }
			set { SetField (ref clientId, value, () => ClientId); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual byte Instance {
			get { return instance; }
			set { SetField (ref instance, value, () => Instance); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual DateTime CreateDate {
			get { return createDate; }
			set { SetField (ref createDate, value, () => CreateDate); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual string Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}

		public bool ProductHasInvalidChar {
			get { return productHasInvalidChar; }
			set { SetField (ref productHasInvalidChar, value, () => ProductHasInvalidChar); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual ushort Users {
			get { return users; }
			set { SetField (ref users, value, () => Users); }
		}

		public virtual string Number {			
			get {
				//Контрольная цифра
				//ID отдела 
				//Номер редакции
				//Дата выпуска
				//Количество пользовалетей
				//Серийный номер продукта

				byte[] clientInfo = new byte[8];
				// Layout: byte 0 version, bytes 1–2 client id, byte 3 instance, bytes 4–5 users,
				// bytes 6–7 day count, all in the machine's byte order from BitConverter.
				clientInfo [0] = codeVersion;
				BitConverter.GetBytes (clientId).CopyTo (clientInfo, 1);
				clientInfo [3] = instance;
				BitConverter.GetBytes (users).CopyTo (clientInfo, 4);
				GetBinaryDate (createDate).CopyTo (clientInfo, 6);

				byte[] productBinary = GetBinaryProduct (product);
				byte[] clientBase = ArrayHelpers.ConcatArrays (clientInfo, productBinary);

				productBytes = productBinary.Length;
				encodingBytes = clientBase.Length;
				return SerialCommon.AddHyphens (Base58Encoding.EncodeWithCheckSum (clientBase));
			}
		}

		byte[] GetBinaryDate(DateTime date) 
		{			
			// Counts days since a fixed reference date; Convert.ToUInt16 throws for earlier dates
			// or for counts above 65535.
			return BitConverter.GetBytes (Convert.ToUInt16 ((date.Subtract (new DateTime (2008,7,28))).TotalDays));
		}

		byte[] GetBinaryProduct(string str) 
		{
			str = str.ToLower ();
			bool invalidChar = false;

			BigInteger resBigInt = 0;
			for(int i = 0; i < str.Length; i++) {
				// Characters outside the alphabet are skipped and flagged; '0' has position 0, so
				// leading '0's add nothing to the value.
				int pos = "0abcdefghijklmnopqrstuvwxyz".IndexOf (str [i]);
				if (pos < 0) {
					invalidChar = true;
					continue;
				}
				// Example: "ab" gives 0*27+1=1, then 1*27+2=29, so ToByteArray returns the single
				// byte 29; an empty name gives one zero byte.
				resBigInt = resBigInt * "0abcdefghijklmnopqrstuvwxyz".Length + pos;
			}
			ProductHasInvalidChar = invalidChar;
			return resBigInt.ToByteArray ();
		}
	}
}
