namespace QuadeVio.Catalyst.ViewModels.SessionSettings
{
    /// <summary>
    /// A program of the student's targets, checked when its targets are taught in the session.
    /// </summary>
    public class ProgramItem : ViewBaseModel
    {
        private bool isChecked;

        public ProgramItem(string programName, bool isChecked)
        {
            ProgramName = programName;
            this.isChecked = isChecked;
        }

        public string ProgramName { get; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;

                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
