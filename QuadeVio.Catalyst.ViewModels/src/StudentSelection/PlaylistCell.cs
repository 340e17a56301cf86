using System.Windows.Input;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.ViewModels.StudentSelection
{
    /// <summary>
    /// A playlist (session group) of the selected student: its title and target count, the kind of
    /// session it starts, and whether the cell is open to show its start and settings buttons.
    /// </summary>
    public class PlaylistCell : ViewBaseModel
    {
        private string title;
        private int? count;
        private bool isSelected;

        public string SessionGroupId { get; set; }

        public SessionKind SessionKind { get; set; }

        public bool IsSessionSettingsVisible { get; set; }

        public bool IsPlaylistsSeparator { get; set; }

        public ICommand ToggleCellCommand { get; set; }

        public ICommand StartSessionCommand { get; set; }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public int? Count
        {
            get => count;
            set
            {
                count = value;
                RaisePropertyChanged(() => Count);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
