/*
 * Shows a bug report's stack trace and log in two AvaloniaEdit editors, each with its own
 * colorizer and search panel. The view-model constructor fills both editors once through SetText.
 * After that, only the log is rebuilt, whenever the view model reports a LogSegments change.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaEdit.Search;
using Insider.ViewModels.Bug;
using NLog;
using QS.Navigation;
using System.ComponentModel;

namespace Insider.Views.Bug
{
	public partial class BugReportView : UserControl, ISelfScrollingView
	{
		/// <summary>
		/// One colorizer per editor, so each editor is given only its own segments through SetText.
		/// </summary>
		private readonly BugTextColorizer stackTraceColorizer = new BugTextColorizer();
		private readonly BugTextColorizer logColorizer = new BugTextColorizer();
		private BugReportViewModel viewModel;
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public BugReportView()
		{
			InitializeComponent();
			stackTraceEditor.TextArea.TextView.LineTransformers.Add(stackTraceColorizer);
			logEditor.TextArea.TextView.LineTransformers.Add(logColorizer);

			SearchPanel.Install(stackTraceEditor);
			SearchPanel.Install(logEditor);
		}

		public BugReportView(BugReportViewModel viewModel) : this()
		{
			this.viewModel = viewModel;
			DataContext = viewModel;

			SetText(stackTraceEditor, stackTraceColorizer, viewModel.StackTraceSegments);
			SetText(logEditor, logColorizer, viewModel.LogSegments);

			// The stack trace is not re-read after this point.
			viewModel.PropertyChanged += OnViewModelPropertyChanged;
		}

		private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(BugReportViewModel.LogSegments) && viewModel != null) {
				SetText(logEditor, logColorizer, viewModel.LogSegments);
			}
		}

		private static void SetText(AvaloniaEdit.TextEditor editor, BugTextColorizer colorizer, IReadOnlyList<BugTextSegment> segments)
		{
			logger.Debug("Текст {0}: фрагментов {1}, символов {2}.", editor.Name, segments.Count, segments.Sum(x => x.Text.Length));
			// The editor's text is the string that SetSegments returns from the segments, and
			// Redraw re-runs the line transformers on that new text.
			editor.Text = colorizer.SetSegments(segments);
			editor.TextArea.TextView.Redraw();
		}
	}
}
