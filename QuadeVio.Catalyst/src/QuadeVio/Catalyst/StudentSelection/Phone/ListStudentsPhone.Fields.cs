/*
 * What the code-built layout of ListStudentsPhone (its Layout, FavoriteStudentTemplate and StudentCellTemplate files) uses but does not declare: the page as
 * "root" and the template loaders it names.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ListStudentsPhone
    {
        private ContentPage root;

        private sealed partial class FavoriteStudentTemplate
        {
            internal ListStudentsPhone root;
        }

        private sealed partial class StudentCellTemplate
        {
            internal object[] parentValues;
        }

        private sealed class StudentTemplate
        {
            internal ListStudentsPhone root;
            internal object LoadDataTemplate() => new StudentCellTemplate { parentValues = HandWrittenLayout.RegisterRoot(root) }.LoadDataTemplate();
        }
    }
}
