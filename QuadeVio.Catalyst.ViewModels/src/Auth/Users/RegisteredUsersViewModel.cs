/*
 * Holds one row of the user list built by ManageUsersViewModel. Identity, names, location and pin
 * are set once at creation, while colors, opacity and the syncing and managing flags change as
 * rows are selected, removed or switched into management mode. Each observable setter compares
 * with the current value and raises a change only when it differs, so recoloring unchanged rows
 * sends no notifications. Colors and opacity live in private auto-properties that hide same-named
 * base members, so these setters read and write this class's own storage.
 */
using System;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.Auth.Users
{
    public class RegisteredUsersViewModel : ViewBaseModel
    {
        /// <summary>
        /// Parsed from the stored user's PortalUserId and used to find rows when switching,
        /// removing and in SetSelectedUserOnReturn.
        /// </summary>
        public Guid UserId { get; set; }
        public Guid OrganizationId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Last name first, so LastName "Reed" and FirstName "Sam" show as "Reed, Sam". No change
        /// is raised for it when a name changes.
        /// </summary>
        public string FullName => $"{LastName}, {FirstName}";

        public string UserInitials { get; set; }

        public string Location { get; set; }

        public string Pin { get; set; }

        private bool managingUsers;
        private bool isSyncing;

        /// <summary>
        /// True on a row while its data syncs before a user switch or a removal.
        /// </summary>
        public bool IsSyncing
        {
            get => isSyncing;
            set
            {
                if (isSyncing == value)
                    return;

                isSyncing = value;
                RaisePropertyChanged(() => IsSyncing);
            }
        }

        /// <summary>
        /// Compared exactly; ManageUsersViewModel only ever sets 1.0 or 0.4.
        /// </summary>
        public double Opacity
        {
            get => opacity;
            set
            {
                if (opacity == value)
                    return;

                opacity = value;
                RaisePropertyChanged(() => Opacity);
            }
        }

        /// <summary>
        /// Color is compared by value, so assigning an equal color raises nothing.
        /// </summary>
        public Color LetterColoring
        {
            get => letterColoring;
            set
            {
                if (letterColoring == value)
                    return;

                letterColoring = value;
                RaisePropertyChanged(() => LetterColoring);
            }
        }

        public Color SelectedColor
        {
            get => selectedColor;
            set
            {
                if (selectedColor == value)
                    return;

                selectedColor = value;
                RaisePropertyChanged(() => SelectedColor);
            }
        }

        public Color InitialCircleColor
        {
            get => initialCircleColor;
            set
            {
                if (initialCircleColor == value)
                    return;

                initialCircleColor = value;
                RaisePropertyChanged(() => InitialCircleColor);
            }
        }

        public Color CellBackgroundColor
        {
            get => cellBackgroundColor;
            set
            {
                if (cellBackgroundColor == value)
                    return;

                cellBackgroundColor = value;
                RaisePropertyChanged(() => CellBackgroundColor);
            }
        }

        /// <summary>
        /// Set on every row at once when entering or leaving management mode; while it is true,
        /// taps on the row do not switch users.
        /// </summary>
        public bool ManagingUsers
        {
            get => managingUsers;
            set
            {
                if (managingUsers == value)
                    return;

                managingUsers = value;
                RaisePropertyChanged(() => ManagingUsers);
            }
        }

#pragma warning disable CS0108 // 'RegisteredUsersViewModel.opacity' hides inherited member 'ViewBaseModel.opacity'. Use the new keyword if hiding was intended.
        /// <summary>
        /// Defaults match an unselected row in normal mode: full opacity and the same colors
        /// SelectLeftUserSelectionArea applies.
        /// </summary>
        private double opacity { get; set; } = 1.0;
#pragma warning restore CS0108 // 'RegisteredUsersViewModel.opacity' hides inherited member 'ViewBaseModel.opacity'. Use the new keyword if hiding was intended.
#pragma warning disable CS0108 // 'RegisteredUsersViewModel.letterColoring' hides inherited member 'ViewBaseModel.letterColoring'. Use the new keyword if hiding was intended.
	    private Color letterColoring { get; set; } = Color.FromHex("#FFFFFF");
#pragma warning restore CS0108 // 'RegisteredUsersViewModel.letterColoring' hides inherited member 'ViewBaseModel.letterColoring'. Use the new keyword if hiding was intended.
#pragma warning disable CS0108 // 'RegisteredUsersViewModel.selectedColor' hides inherited member 'ViewBaseModel.selectedColor'. Use the new keyword if hiding was intended.
	    private Color selectedColor { get; set; } = Color.FromHex("#FFFFFF");
#pragma warning restore CS0108 // 'RegisteredUsersViewModel.selectedColor' hides inherited member 'ViewBaseModel.selectedColor'. Use the new keyword if hiding was intended.
#pragma warning disable CS0108 // 'RegisteredUsersViewModel.initialCircleColor' hides inherited member 'ViewBaseModel.initialCircleColor'. Use the new keyword if hiding was intended.
	    private Color initialCircleColor { get; set; } = Color.FromHex("#006262");
#pragma warning restore CS0108 // 'RegisteredUsersViewModel.initialCircleColor' hides inherited member 'ViewBaseModel.initialCircleColor'. Use the new keyword if hiding was intended.
#pragma warning disable CS0108 // 'RegisteredUsersViewModel.cellBackgroundColor' hides inherited member 'ViewBaseModel.cellBackgroundColor'. Use the new keyword if hiding was intended.
	    private Color cellBackgroundColor { get; set; } = Color.FromHex("#FFFFFF");
#pragma warning restore CS0108 // 'RegisteredUsersViewModel.cellBackgroundColor' hides inherited member 'ViewBaseModel.cellBackgroundColor'. Use the new keyword if hiding was intended.
    }
}
