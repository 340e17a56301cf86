using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.ViewModels.StudentSelection
{
    /// <summary>
    /// A student in the student list: the name shown, whether the student is a favourite and whether
    /// the cell is the one selected.
    /// </summary>
    public class StudentCell : ViewBaseModel
    {
        private string fullName;
        private bool isFavorite;
        private bool isStudentCellSelected;

        public Student Student { get; set; }

        public string FullName
        {
            get => fullName;
            set
            {
                fullName = value;
                RaisePropertyChanged(() => FullName);
            }
        }

        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                isFavorite = value;
                RaisePropertyChanged(() => IsFavorite);
            }
        }

        public bool IsStudentCellSelected
        {
            get => isStudentCellSelected;
            set
            {
                isStudentCellSelected = value;
                RaisePropertyChanged(() => IsStudentCellSelected);
            }
        }
    }
}
