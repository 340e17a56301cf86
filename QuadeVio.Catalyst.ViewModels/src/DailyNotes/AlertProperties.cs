using System;

namespace QuadeVio.Catalyst.ViewModels.DailyNotes
{
    /// <summary>
    /// A two-button alert for the host to show: its text and what each button does.
    /// </summary>
    public class AlertProperties
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string LeftButtonText { get; set; }

        public Action LeftButtonAction { get; set; }

        public string RightButtonText { get; set; }

        public Action RightButtonAction { get; set; }
    }
}
