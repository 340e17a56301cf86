namespace QuadeVio.Catalyst.ViewModels.SessionSettings
{
    /// <summary>
    /// A named choice in a settings list (a momentum type, a selection type, a maintenance level),
    /// with the value it stands for and whether it is checked.
    /// </summary>
    public class CheckItem : ViewBaseModel
    {
        private bool isChecked;

        public CheckItem(string name, int value = 0, bool isChecked = false)
        {
            Name = name;
            Value = value;
            this.isChecked = isChecked;
        }

        public string Name { get; }

        public int Value { get; }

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
