/*
 * Holds one row of the manage-students lists: a fixed id and name, plus an image, a status, an
 * error text and a progress that change as the student's download is queued, advances, completes
 * or fails. The Show flags are computed from the text, so a blank status or error hides its label.
 */
namespace QuadeVio.Catalyst.ViewModels.StudentSelection
{
    /// <summary>
    /// A student in the manage-students lists: on the device, or available for download with the
    /// state of its download (queued, its progress, or the error that stopped it).
    /// </summary>
    public class ManagedStudentViewModel : ViewBaseModel
    {
        /// <summary>
        /// Row images: the idle default, the image shown while queued or downloading, and the image
        /// shown after a failed download.
        /// </summary>
        public const string IdleImage = "user_icon_grey.png";
        public const string SyncingImage = "syncing.png";
        public const string ErrorImage = "redX.png";

        private string imageUrl = IdleImage;
        private string status;
        private string errorMessage;
        private double progress;
        private bool showProgress;

        public ManagedStudentViewModel(string studentCaseId, string name)
        {
            StudentCaseId = studentCaseId;
            Name = name;
        }

        public string StudentCaseId { get; }

        public string Name { get; }

        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                imageUrl = value;
                RaisePropertyChanged(() => ImageUrl);
            }
        }

        public string Status
        {
            get => status;
            set
            {
                status = value;
                RaisePropertyChanged(() => Status);
                // ShowStatus is computed from Status, so its change is raised together with it.
                // ErrorMessage does the same for ShowError.
                RaisePropertyChanged(() => ShowStatus);
            }
        }

        public bool ShowStatus => !string.IsNullOrEmpty(Status);

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
                RaisePropertyChanged(() => ShowError);
            }
        }

        public bool ShowError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// The part of the download done, from 0 to 1.
        /// </summary>
        public double Progress
        {
            get => progress;
            set
            {
                // These setters raise their change even when the value is unchanged.
                progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }

        public bool ShowProgress
        {
            get => showProgress;
            set
            {
                showProgress = value;
                RaisePropertyChanged(() => ShowProgress);
            }
        }
    }
}
