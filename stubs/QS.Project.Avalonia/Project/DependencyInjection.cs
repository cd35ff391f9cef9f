// Stand-in for QS.Project.DependencyInjection: registers the Avalonia navigation, view resolution and dialog services.
using System.Linq;
using System.Reflection;
using Autofac;
using QS.Dialog;
using QS.Navigation;

namespace QS.Project
{
	public static class DependencyInjection
	{
		/// <summary>Views are looked up by name in viewAssemblies and in this assembly.</summary>
		public static ContainerBuilder AddAvaloniaNavigation(this ContainerBuilder builder, params Assembly[] viewAssemblies)
		{
			var assemblies = viewAssemblies.Append(typeof(DependencyInjection).Assembly).ToArray();
			builder.RegisterType<AvaloniaNavigationManager>().AsSelf().As<INavigationManager>().SingleInstance();
			builder.RegisterType<AvaloniaViewFactory>().AsSelf();
			builder.Register(c => new AvaloniaViewResolver(c.Resolve<AvaloniaViewFactory>(), assemblies)).AsSelf().As<IAvaloniaViewResolver>().SingleInstance();
			builder.RegisterType<AvaloniaInteractiveMessage>().As<IInteractiveService>();
			builder.RegisterType<AvaloniaClipboardService>().As<IClipboardService>();
			return builder;
		}
	}
}
