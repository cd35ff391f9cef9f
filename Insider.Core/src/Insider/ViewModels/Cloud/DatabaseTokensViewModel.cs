/*
 * Tokens tab of the database dialog: it adds and removes ApiToken objects in the parent's
 * Database.Tokens collection and tracks the selected one. Entity is read through the parent dialog
 * each time rather than kept here.
 */
using System;
using System.Security.Cryptography;
using QS.Commands;
using QS.DomainModel.Entity;
using QS.ViewModels;
using BRAVEBEX.Inside.Domain.Cloud;

namespace Insider.ViewModels.Cloud
{
	/// <summary>
	/// API tokens of the database of the parent dialog; they are saved with that dialog's entity.
	/// </summary>
	public class DatabaseTokensViewModel : ViewModelBase
	{
		readonly DatabaseViewModel databaseViewModel;
		ApiToken selectedToken;

		public DatabaseTokensViewModel(DatabaseViewModel databaseViewModel)
		{
			this.databaseViewModel = databaseViewModel ?? throw new ArgumentNullException(nameof(databaseViewModel));
			CreateTokenCommand = new DelegateCommand(CreateToken);
			// Delete is enabled only while a token is selected; PropertyChangedAlso on
			// SelectedToken raises SensitiveRemoveToken, and CanExecuteChangedWith turns that into
			// CanExecuteChanged for the command.
			DeleteTokenCommand = new DelegateCommand(DeleteToken, () => SensitiveRemoveToken);
			DeleteTokenCommand.CanExecuteChangedWith(this, x => x.SensitiveRemoveToken);
		}

		public DelegateCommand CreateTokenCommand { get; }
		public DelegateCommand DeleteTokenCommand { get; }

		public Database Entity => databaseViewModel.Entity;

		public bool SensitiveRemoveToken => SelectedToken != null;

		[PropertyChangedAlso(nameof(SensitiveRemoveToken))]
		public virtual ApiToken SelectedToken {
			get => selectedToken;
			set => SetField(ref selectedToken, value);
		}

		/// <summary>
		/// A new token is 32 random bytes as 64 hex digits.
		/// </summary>
		public void CreateToken()
		{
			// The hex is lowercased, so a token is 64 characters from 0-9 and a-f; it is linked to
			// the database from both sides before being selected.
			var token = new ApiToken { Database = Entity, Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant() };
			Entity.Tokens.Add(token);
			SelectedToken = token;
		}

		public void DeleteToken()
		{
			Entity.Tokens.Remove(SelectedToken);
		}
	}
}
