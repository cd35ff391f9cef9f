// Stand-in for QS.Validation: validates an entity by its DataAnnotations and IValidatableObject.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace QS.Validation
{
	public interface IValidator
	{
		/// <summary>true when valid; otherwise messages holds the error texts to show.</summary>
		bool Validate(object entity, out IList<string> messages);
	}

	public class ObjectValidator : IValidator
	{
		public bool Validate(object entity, out IList<string> messages)
		{
			var results = new List<ValidationResult>();
			Validator.TryValidateObject(entity, new ValidationContext(entity), results, true);
			messages = results.Select(r => r.ErrorMessage).ToList();
			return messages.Count == 0;
		}
	}
}
