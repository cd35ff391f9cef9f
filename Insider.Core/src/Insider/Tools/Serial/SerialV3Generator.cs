/*
 * Builds a version-3 serial number that adds an employee count and a 32-bit paid-features value to
 * the SerialV2Generator fields. Number is rebuilt on every read as a 16-byte block, or 18 bytes
 * with an expiry date, then passed through Base58Encoding.EncodeWithCheckSum and
 * SerialCommon.AddHyphens. The PropertyChangedAlso attribute on each settable field names Number,
 * whose value depends on all of them. IsGood is a separate readiness check that Number does not
 * consult.
 */
using System;
using System.Linq;
using System.Numerics;
using QS.DomainModel.Entity;
using BRAVEBEX.Inside.Domain.Production;
using QS.Serial.Encoding;

namespace Insider.Tools.Serial
{
	public class SerialV3Generator : QS.DomainModel.Entity.PropertyChangedBase
	{
		readonly byte codeVersion = 3; //Контрольная цифра
		ushort clientId;  //ID отдела 
		byte instance = 1; //Номер редакции
		DateTime createDate = DateTime.Today; //Дата выпуска в формате, DD.MM.YYYY (2Byte).
		DateTime? expiryDate;
		ushort users;
		ushort employees;
		uint paidFeatures;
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
				// A null value also lands in the else branch, because comparing null with a date
				// is false; expiries earlier than creation become null.
				if (value < CreateDate) {
					SetField (ref expiryDate, null, () => ExpiryDate);
				} else {
					SetField (ref expiryDate, value, () => ExpiryDate);
				}
			}
		}

		public virtual byte ProductId{
			// Zero when no product is chosen, which makes IsGood false.
			get { return (byte)(Product?.Id ?? 0); }
		}

		public virtual byte EditionId{
			get { return ProductEdition?.CodeNumber ?? 0; }
		}

		[PropertyChangedAlso("Number")]
		public ushort Users {
			get{ return users; }
			set{ SetField (ref users, value); }
		}

		[PropertyChangedAlso("Number")]
		public ushort Employees {
			get{ return employees; }
			set{ SetField (ref employees, value); }
		}

		[PropertyChangedAlso ("Number")]
		public uint PaidFeatures {
			get { return paidFeatures; }
			set { SetField (ref paidFeatures, value); }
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
			get {
				// Unlike SerialV2Generator.IsGood, Users is not checked, and the edition may be
				// absent only when the chosen product has no editions at all.
				return ClientId > 0 &&
				ProductId > 0 &&
				(EditionId > 0 || (Product != null && !Product.Editions.Any ())) &&
				Instance > 0 &&
				CreateDate > new DateTime (2008, 7, 28);
			}
		}

		public virtual string Number {			
			get {	
				int length = 16;
				if (ExpiryDate.HasValue)
					length = 18;

				byte[] clientInfo = new byte[length];
				// Layout: byte 0 version, bytes 1–2 client, byte 3 instance, bytes 4–5 users,
				// bytes 6–7 employees, bytes 8–9 creation day count.
				clientInfo [0] = codeVersion;
				BitConverter.GetBytes (clientId).CopyTo (clientInfo, 1);
				clientInfo [3] = instance;
				BitConverter.GetBytes (users).CopyTo (clientInfo, 4);
				BitConverter.GetBytes (employees).CopyTo (clientInfo, 6);
				GetBinaryDate (createDate).CopyTo (clientInfo, 8);

				clientInfo[10] = ProductId;
				clientInfo[11] = EditionId;
				// Bytes 12–15 carry the paid-features value; an expiry day count, if any, follows
				// at bytes 16–17.
				BitConverter.GetBytes (paidFeatures).CopyTo (clientInfo, 12);
				if (ExpiryDate.HasValue) {
					GetBinaryDate (ExpiryDate.Value).CopyTo (clientInfo, 16);
				}

				return SerialCommon.AddHyphens (Base58Encoding.EncodeWithCheckSum (clientInfo));
			}
		}
		#endregion

		byte[] GetBinaryDate(DateTime date) 
		{
			var d = (date.Subtract (new DateTime (2008, 7, 28)));
			ushort value = 0;
			// Dates before the reference date, or more than 65535 days after it, encode as 0
			// instead of failing.
			if (d.TotalDays >= 0 && d.TotalDays <= UInt16.MaxValue) {
				value = Convert.ToUInt16 (d.TotalDays);
			}
			return BitConverter.GetBytes (value);
		}
	}
}
