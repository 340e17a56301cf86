/*
 * Holds the name and icon image of one option row in a select list, and raises a change
 * notification only when a value actually changes, so bound views refresh just for real edits.
 */
namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class ListItemViewModel : BaseViewModel
    {
        private string imageUrl;

        public string ImageUrl
        {
            get { return imageUrl; }
            set
            {
                if (imageUrl == value)
                    return;

                imageUrl = value;
                OnPropertyChanged("ImageUrl");
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged("Name");
            }
        }
    }
}
