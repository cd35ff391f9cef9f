// Stand-in for QS.Navigation's Avalonia view resolution: views by name convention, by registration, and a view locator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace QS.Navigation
{
	public interface IAvaloniaViewResolver
	{
		/// <summary>The view for the view model, or null.</summary>
		Control Resolve(object viewModel);
	}

	/// <summary>Creates a view: its constructor taking the view model is preferred (other parameters come from the container), else DataContext is set.</summary>
	public class AvaloniaViewFactory
	{
		readonly ILifetimeScope scope;
		public AvaloniaViewFactory(ILifetimeScope scope) { this.scope = scope; }

		public Control Create(Type viewType, object viewModel)
		{
			var ctor = viewType.GetConstructors()
				.Where(c => c.GetParameters().Any(p => p.ParameterType.IsInstanceOfType(viewModel)))
				.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
			var view = (Control)(ctor == null ? Activator.CreateInstance(viewType)
				: ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsInstanceOfType(viewModel) ? viewModel : scope.Resolve(p.ParameterType)).ToArray()));
			if(view.DataContext == null)
				view.DataContext = viewModel;
			return view;
		}
	}

	/// <summary>…ViewModels.X.YViewModel → …Views.X.YView; YJournalViewModel → YJournalGridView; found in the given assemblies.</summary>
	public class AvaloniaViewResolver : IAvaloniaViewResolver
	{
		readonly AvaloniaViewFactory factory;
		readonly Assembly[] assemblies;

		public AvaloniaViewResolver(AvaloniaViewFactory factory, Assembly[] assemblies)
		{
			this.factory = factory;
			this.assemblies = assemblies;
		}

		public Control Resolve(object viewModel)
		{
			var type = FindViewType(viewModel.GetType());
			return type == null ? null : factory.Create(type, viewModel);
		}

		public Type FindViewType(Type viewModelType)
		{
			var name = viewModelType.FullName.Replace(".ViewModels.", ".Views.");
			if(name.EndsWith("JournalViewModel"))
				name = name.Substring(0, name.Length - "ViewModel".Length) + "GridView";
			else if(name.EndsWith("ViewModel"))
				name = name.Substring(0, name.Length - "Model".Length);
			else
				return null;
			return assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
		}
	}

	public class AvaloniaRegisteredViewResolver : IAvaloniaViewResolver
	{
		readonly AvaloniaViewFactory factory;
		readonly IAvaloniaViewResolver fallback;
		readonly List<(Type ViewModel, Type View)> views = new List<(Type, Type)>();

		public AvaloniaRegisteredViewResolver(AvaloniaViewFactory factory, IAvaloniaViewResolver fallback)
		{
			this.factory = factory;
			this.fallback = fallback;
		}

		public AvaloniaRegisteredViewResolver RegisterView<TViewModel, TView>() where TView : Control
		{
			views.Add((typeof(TViewModel), typeof(TView)));
			return this;
		}

		public Control Resolve(object viewModel)
		{
			var view = views.FirstOrDefault(v => v.ViewModel.IsInstanceOfType(viewModel)).View;
			return view != null ? factory.Create(view, viewModel) : fallback?.Resolve(viewModel);
		}
	}

	/// <summary>Shows a view model's view where a ContentControl holds it; add to Application.DataTemplates.</summary>
	public class ViewLocator : IDataTemplate
	{
		/// <summary>Set by the navigation manager.</summary>
		public static IAvaloniaViewResolver Resolver { get; set; }

		public bool Match(object data) => data != null && !(data is Control) && data.GetType().Name.EndsWith("ViewModel");

		public Control Build(object param) => Resolver?.Resolve(param) ?? new TextBlock { Text = param.GetType().FullName };
	}
}
