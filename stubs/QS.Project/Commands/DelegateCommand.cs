// Stand-in for QS.Commands: an ICommand over delegates, re-evaluated when a watched property changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using QS.DomainModel.Entity;

namespace QS.Commands
{
	public class DelegateCommand : ICommand
	{
		readonly Action execute;
		readonly Func<bool> canExecute;

		public DelegateCommand(Action execute, Func<bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

		public void Execute(object parameter) => execute();

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}

	public static class DelegateCommandExtensions
	{
		/// <summary>Raises CanExecuteChanged of the command whenever source notifies that property.</summary>
		public static DelegateCommand CanExecuteChangedWith<TSource>(this DelegateCommand command, TSource source, Expression<Func<TSource, object>> property)
			where TSource : INotifyPropertyChanged
		{
			var name = PropertyChangedBase.GetName(property.Body);
			source.PropertyChanged += (s, e) => {
				if(e.PropertyName == name)
					command.RaiseCanExecuteChanged();
			};
			return command;
		}
	}
}
