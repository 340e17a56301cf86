using System;

namespace QuadeVio.Catalyst.ViewModels.DailyNotes
{
    /// <summary>
    /// What the daily notes screens can ask of their host: the layout in use (a list alone, or a list
    /// with the detail beside it) and the moves between list, detail and edit.
    /// </summary>
    public class Navigation
    {
        public DisplayModeEnum DisplayMode { get; set; }

        public Action Exit { get; set; }

        public Action ToList { get; set; }

        public Action ToEdit { get; set; }

        public Action ToDetail { get; set; }

        public Action ResetTimeout { get; set; }

        public Action<AlertProperties> ShowAlert { get; set; }
    }
}
