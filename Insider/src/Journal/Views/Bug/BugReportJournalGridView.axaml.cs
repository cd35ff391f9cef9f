/*
 * Avalonia user control whose content is defined in its paired XAML markup.
 */
using Avalonia.Controls;

namespace Insider.Journal.Views.Bug
{
    public partial class BugReportJournalGridView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads that markup; without it the control shows nothing.
        /// </summary>
        public BugReportJournalGridView() => InitializeComponent();
    }
}
