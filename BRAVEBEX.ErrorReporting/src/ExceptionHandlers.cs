using System;
using Avalonia.Threading;
using NLog;

namespace BRAVEBEX.ErrorReporting
{
	/// <summary>Unhandled exceptions of the process are logged and, once a service is installed, reported.</summary>
	public class CrashReporting
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public void Subscribe()
		{
			AppDomain.CurrentDomain.UnhandledException += (s, e) => {
				var exception = e.ExceptionObject as Exception;
				logger.Fatal(exception, "Необработанное исключение.");
				if(exception != null)
					DispatcherExceptionHandler.Service?.Report(exception);
			};
		}
	}

	/// <summary>Exceptions on the UI thread go to the installed service (logged while there is none) and are marked handled.</summary>
	public static class DispatcherExceptionHandler
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private static bool subscribed;
		internal static IErrorHandlingService Service { get; private set; }

		public static void Install(IErrorHandlingService service)
		{
			Service = service;
			if(subscribed)
				return;
			subscribed = true;
			Dispatcher.UIThread.UnhandledException += (s, e) => {
				e.Handled = true;
				if(Service == null)
					logger.Error(e.Exception, "Необработанное исключение в потоке интерфейса.");
				else
					Service.Report(e.Exception);
			};
		}
	}

	/// <summary>Exceptions of ReactiveUI pipelines go to the installed service on the UI thread (logged while there is none).</summary>
	public static class RxAppExceptionHandler
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private static IErrorHandlingService service;

		public static IObserver<Exception> Handler { get; } = new Observer();

		public static void Install(IErrorHandlingService service) => RxAppExceptionHandler.service = service;

		private class Observer : IObserver<Exception>
		{
			public void OnNext(Exception exception)
			{
				var current = service;
				if(current == null)
					logger.Error(exception, "Необработанное исключение ReactiveUI.");
				else
					Dispatcher.UIThread.Post(() => current.Report(exception));
			}

			public void OnError(Exception exception) => OnNext(exception);
			public void OnCompleted() { }
		}
	}
}
