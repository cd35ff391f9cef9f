// Stand-in for QS.Controls.EnumCheckList: a check box per enum value; SelectedValues gets a new typed list on each change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace QS.Controls
{
	public class EnumCheckList : StackPanel
	{
		public static readonly StyledProperty<Type> EnumTypeProperty = AvaloniaProperty.Register<EnumCheckList, Type>(nameof(EnumType));
		public static readonly StyledProperty<IEnumerable> SelectedValuesProperty = AvaloniaProperty.Register<EnumCheckList, IEnumerable>(nameof(SelectedValues), defaultBindingMode: BindingMode.TwoWay);
		public static readonly StyledProperty<bool> ExcludeZeroValueProperty = AvaloniaProperty.Register<EnumCheckList, bool>(nameof(ExcludeZeroValue));

		public Type EnumType { get => GetValue(EnumTypeProperty); set => SetValue(EnumTypeProperty, value); }
		public IEnumerable SelectedValues { get => GetValue(SelectedValuesProperty); set => SetValue(SelectedValuesProperty, value); }
		public bool ExcludeZeroValue { get => GetValue(ExcludeZeroValueProperty); set => SetValue(ExcludeZeroValueProperty, value); }

		bool updating;

		public static string GetTitle(object value)
		{
			var field = value?.GetType().GetField(value.ToString());
			return field?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value?.ToString();
		}

		protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
		{
			base.OnPropertyChanged(change);
			if(change.Property == EnumTypeProperty || change.Property == ExcludeZeroValueProperty)
				Build();
			else if(change.Property == SelectedValuesProperty && !updating)
				ShowSelected();
		}

		void Build()
		{
			Children.Clear();
			if(EnumType == null)
				return;
			foreach(var value in Enum.GetValues(EnumType)) {
				if(ExcludeZeroValue && Convert.ToInt64(value) == 0)
					continue;
				var box = new CheckBox { Content = GetTitle(value), Tag = value };
				box.IsCheckedChanged += (s, e) => PushSelected();
				Children.Add(box);
			}
			ShowSelected();
		}

		void ShowSelected()
		{
			updating = true;
			var selected = SelectedValues?.Cast<object>().ToList() ?? new List<object>();
			foreach(CheckBox box in Children)
				box.IsChecked = selected.Contains(box.Tag);
			updating = false;
		}

		void PushSelected()
		{
			if(updating)
				return;
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(EnumType));
			foreach(CheckBox box in Children)
				if(box.IsChecked == true)
					list.Add(box.Tag);
			updating = true;
			SetCurrentValue(SelectedValuesProperty, list);
			updating = false;
		}
	}
}
