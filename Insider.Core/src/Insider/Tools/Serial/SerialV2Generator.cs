/*
 * Builds a version-2 serial number that carries product and edition codes and an optional expiry
 * date instead of a product name. Number is recomputed on each read into a 10-byte block, or 12
 * bytes when ExpiryDate is set. The block is then encoded through
 * Base58Encoding.EncodeWithCheckSum and SerialCommon.AddHyphens. IsGood reports whether the fields
 * are filled in enough to issue a serial; Number itself does not check it.
 */
using System;
using System.Numerics;
using BRAVEBEX.Inside.Domain.Production;
using QS.Serial.Encoding;

namespace Insider.Tools.Serial
{
	public class SerialV2Generator : QS.DomainModel.Entity.PropertyChangedBase
	{
		readonly byte codeVersion = 2; //Контрольная цифра
		ushort clientId;  //ID отдела 
		byte instance = 1; //Номер редакции
		DateTime createDate = DateTime.Today; //Дата выпуска в формате, DD.MM.YYYY (2Byte).
		DateTime? expiryDate;
		ushort users;
		Product product;
		ProductEdition productEdition;

		#region Свойства

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual byte CodeVersion {
			get { return codeVersion; }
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
		public virtual DateTime? ExpiryDate {
			get { return expiryDate; }
			set {
				// An expiry before CreateDate is stored as null; the check runs only when
				// ExpiryDate is set, not when CreateDate changes later.
				if (value < CreateDate) {
					SetField (ref expiryDate, null, () => ExpiryDate);
				} else {
					SetField (ref expiryDate, value, () => ExpiryDate);
				}
			}
		}

		public virtual byte ProductId{
			// Zero when no product is chosen; the Id is narrowed to one byte.
			get { return (byte)(Product?.Id ?? 0); }
		}

		public virtual byte EditionId{
			get { return ProductEdition?.CodeNumber ?? 0; }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso ("Number")]
		public virtual ushort Users {
			get { return users; }
			set { SetField (ref users, value, () => Users); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso("ProductId"),
		QS.DomainModel.Entity.PropertyChangedAlso("Number")]
		public virtual Product Product {
			get{ return product; }
			set{ SetField (ref product, value, () => Product); }
		}

		[QS.DomainModel.Entity.PropertyChangedAlso("EditionId"),
		QS.DomainModel.Entity.PropertyChangedAlso("Number")]
		public virtual ProductEdition ProductEdition {
			get{ return productEdition; }
			set{ SetField (ref productEdition, value, () => ProductEdition); }
		}

		public bool IsGood {
			// Requires a nonzero client, product, instance and user count, and a creation date
			// after the reference date used by GetBinaryDate.
			get{ return ClientId > 0 && ProductId > 0 && Instance > 0 && CreateDate > new DateTime (2008, 7, 28) && Users > 0; }
		}

		public virtual string Number {			
			get {	
				int byteLength = 10;
				if (ExpiryDate.HasValue)
					byteLength = 12;
				byte[] clientInfo = new byte[byteLength];
				clientInfo [0] = codeVersion;
				BitConverter.GetBytes (clientId).CopyTo (clientInfo, 1);
				clientInfo [3] = instance;
				BitConverter.GetBytes (users).CopyTo (clientInfo, 4);
				GetBinaryDate (createDate).CopyTo (clientInfo, 6);

				// Bytes 0–7 follow the SerialV1Generator layout; bytes 8 and 9 take the product id
				// and edition code in place of a product name.
				clientInfo[8] = ProductId;
				clientInfo[9] = EditionId;
				if (clientInfo.Length >= 12) {
					GetBinaryDate (ExpiryDate.Value).CopyTo (clientInfo, 10);
				}

				return SerialCommon.AddHyphens (Base58Encoding.EncodeWithCheckSum (clientInfo));
			}
		}
		#endregion

		byte[] GetBinaryDate(DateTime date) 
		{
			var d = (date.Subtract (new DateTime (2008, 7, 28)));
			ushort value = 0;
			// Out-of-range dates encode as 0 rather than throwing; a date 10 days after the
			// reference encodes as bytes 10, 0 on a little-endian machine.
			if (d.TotalDays >= 0 && d.TotalDays <= UInt16.MaxValue) {
				value = Convert.ToUInt16 (d.TotalDays);
			}
			return BitConverter.GetBytes (value);
		}
	}
}
