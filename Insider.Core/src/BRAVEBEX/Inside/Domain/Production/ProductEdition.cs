/*
 * Names one edition of a product together with the code it has inside serial numbers.
 */
using QS.DomainModel.Entity;
using System.ComponentModel.DataAnnotations;

namespace BRAVEBEX.Inside.Domain.Production
{
	[Appellative (Nominative = "редакция продукта", Gender = GrammaticalGender.Feminine, NominativePlural = "редакции продукта")]
	public class ProductEdition : PropertyChangedBase, IDomainObject
	{
		public virtual int Id { get; set; }

		string name;

		[Display (Name = "Название")]
		public virtual string Name {
			get { return name; }
			set { SetField (ref name, value, () => Name); }
		}

		/// <summary>
		/// A byte, so codes run from 0 to 255; nothing here keeps codes unique within a product.
		/// </summary>
		byte codeNumber;

		[Display (Name = "Код в серийном номере")]
		public virtual byte CodeNumber {
			get { return codeNumber; }
			set { SetField (ref codeNumber, value, () => CodeNumber); }
		}

		/// <summary>
		/// Back reference to the owning product, set independently of Product.Editions.
		/// </summary>
		Product product;

		[Display (Name = "Продукт")]
		public virtual Product Product {
			get { return product; }
			set { SetField (ref product, value, () => Product); }
		}
	}
}
