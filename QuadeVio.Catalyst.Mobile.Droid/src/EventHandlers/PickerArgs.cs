/*
 * Carries a picked string; IsSelected is false whenever that string is null or empty.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class PickerArgs
    {
        public string SelectedItem { get; private set; }

        public bool IsSelected { get; private set; }

        public PickerArgs(string count)
        {
            SelectedItem = count;
            IsSelected = !string.IsNullOrEmpty(count);
        }
    }
}
