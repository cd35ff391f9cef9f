/*
 * Wraps a backend sender token for editing: the id and token text are fixed, SenderName is
 * editable and raises change notifications, and SavedSenderName keeps the last name the server
 * accepted.
 */
using BRAVEBEX.Cloud.Email;
using QS.DomainModel.Entity;

namespace Insider.ViewModels.Production
{
	public class EmailTokenItem: PropertyChangedBase
	{
		private string senderName;

		public EmailTokenItem(BackendToken token)
		{
			Id = token.Id;
			Token = token.Token;
			senderName = token.SenderName;
			SavedSenderName = token.SenderName;
		}

		public int Id { get; }
		public string Token { get; }

		public string SavedSenderName { get; set; }

		public virtual string SenderName {
			get => senderName;
			set => SetField(ref senderName, value);
		}
	}
}
