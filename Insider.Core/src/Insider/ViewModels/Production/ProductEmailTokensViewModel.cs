/*
 * Lists, creates, renames, copies and deletes the email sender tokens of one product through the
 * token client, keeping Tokens in step with the server. Commands start their async work through
 * Run, and creating or refreshing needs a product that already has a database id. Each item built
 * by CreateItem watches its own SenderName and saves it to the server when it changes. It reverts
 * to the last saved name when the new one is blank or the update fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BRAVEBEX.Cloud.Email;
using BRAVEBEX.Cloud.Email.DesktopClient;
using QS.Commands;
using QS.Dialog;
using QS.DomainModel.Entity;
using QS.Extensions.Observable.Collections.List;
using BRAVEBEX.Inside.Domain.Production;
using QS.ViewModels;

namespace Insider.ViewModels.Production
{
	public class ProductEmailTokensViewModel: ViewModelBase
	{
		private const string DefaultSenderName = "Новый отправитель";

		private readonly EmailTokenManagerClient client;
		private readonly IInteractiveService interactive;
		private readonly IClipboardService clipboard;
		private readonly Product product;

		private EmailTokenItem selectedToken;

		public IObservableList<EmailTokenItem> Tokens { get; } = new ObservableList<EmailTokenItem>();

		public ProductEmailTokensViewModel(
			EmailTokenManagerClient client,
			IInteractiveService interactive,
			IClipboardService clipboard,
			Product product
		)
		{
			this.client = client ?? throw new ArgumentNullException(nameof(client));
			this.interactive = interactive ?? throw new ArgumentNullException(nameof(interactive));
			this.clipboard = clipboard ?? throw new ArgumentNullException(nameof(clipboard));
			this.product = product ?? throw new ArgumentNullException(nameof(product));

			CreateTokenCommand = new DelegateCommand(() => Run(CreateTokenAsync), () => CanCreate);
			CopyTokenCommand = new DelegateCommand(() => clipboard.SetText(SelectedToken.Token), () => SelectedToken != null);
			DeleteTokenCommand = new DelegateCommand(() => Run(DeleteTokenAsync), () => SelectedToken != null);
			RefreshCommand = new DelegateCommand(() => Run(LoadAsync), () => CanCreate);

			// Copy and delete act on the selection, so their availability is re-queried whenever
			// SelectedToken changes; create and refresh are not wired this way.
			CopyTokenCommand.CanExecuteChangedWith(this, x => x.SelectedToken);
			DeleteTokenCommand.CanExecuteChangedWith(this, x => x.SelectedToken);
		}

		public DelegateCommand CreateTokenCommand { get; }
		public DelegateCommand CopyTokenCommand { get; }
		public DelegateCommand DeleteTokenCommand { get; }
		public DelegateCommand RefreshCommand { get; }

		/// <summary>Нового продукта ещё нет в БД — серверу нечего к нему привязать.</summary>
		public bool CanCreate => product.Id > 0;
		public bool IsNewProduct => !CanCreate;

		public virtual EmailTokenItem SelectedToken
		{
			get => selectedToken;
			set => SetField(ref selectedToken, value);
		}

		public void Load() => Run(LoadAsync);

		private async Task LoadAsync()
		{
			// For an unsaved product nothing is fetched and the current list is left untouched.
			if(!CanCreate) {
				return;
			}

			IList<BackendToken> tokens = await client.GetTokensAsync(product.Id);
			// The list is cleared only after the fetch returns, so a failed request leaves the
			// previous items in place.
			Tokens.Clear();
			foreach(BackendToken token in tokens) {
				Tokens.Add(CreateItem(token));
			}
		}

		private async Task CreateTokenAsync()
		{
			BackendToken token = await client.CreateTokenAsync(product.Id, DefaultSenderName);
			EmailTokenItem item = CreateItem(token);
			Tokens.Add(item);
			// Selecting the new token makes copy and delete available for it at once.
			SelectedToken = item;
		}

		private EmailTokenItem CreateItem(BackendToken token)
		{
			var item = new EmailTokenItem(token);
			// The handler captures this item, so each save goes to the token whose name actually
			// changed.
			item.PropertyChanged += (sender, e) => {
				if(e.PropertyName == nameof(EmailTokenItem.SenderName)) {
					Run(() => SaveNameAsync(item));
				}
			};
			return item;
		}

		private async Task SaveNameAsync(EmailTokenItem item)
		{
			// If reverting SenderName below raises the change again, this check ends that second
			// pass without a server call.
			if(item.SenderName == item.SavedSenderName) {
				return;
			}

			if(string.IsNullOrWhiteSpace(item.SenderName)) {
				item.SenderName = item.SavedSenderName;
				return;
			}

			// The name is captured before awaiting, so SavedSenderName records the value that was
			// actually sent even if the user edits it again meanwhile.
			string name = item.SenderName;
			try {
				await client.UpdateTokenAsync(item.Id, name);
				item.SavedSenderName = name;
			}
			catch {
				item.SenderName = item.SavedSenderName;
				throw;
			}
		}

		private async Task DeleteTokenAsync()
		{
			// The item is captured up front, so the question, the server call and the removal all
			// use the same token even if the selection changes while waiting.
			EmailTokenItem item = SelectedToken;
			var question = "Удалить токен отправителя «" + item.SenderName
				+ "»? Службы, использующие его, перестанут отправлять письма.";
			if(!interactive.Question(question)) {
				return;
			}

			await client.DeleteTokenAsync(item.Id);
			// The item is removed locally only after the server call completes.
			Tokens.Remove(item);
		}

		/// <summary>
		/// Lets synchronous command and event handlers start a task without waiting for it.
		/// </summary>
		private async void Run(Func<Task> action)
		{
			await action();
		}
	}
}
