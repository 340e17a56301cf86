/*
 * What the code-built layout of ManageStudentsPhone (its Layout, StudentTemplate and StudentCell files) uses but does not declare: the page
 * as "root", the available-students list, and the two template loaders it names, which build the
 * on-device cell (StudentTemplate) and the available-student cell (StudentCell).
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class ManageStudentsPhone
    {
        private ContentPage root;
        private ListView availableStudents;

        private sealed class StudentOnDeviceTemplate
        {
            ManageStudentsPhone page;
            internal ManageStudentsPhone root { get => page; set { page = value; HandWrittenLayout.RegisterRoot(value); } }
            internal object LoadDataTemplate() => page.CreateStudentTemplate().CreateContent();
        }

        private sealed class AvailableStudentTemplate
        {
            ManageStudentsPhone page;
            internal ManageStudentsPhone root { get => page; set { page = value; HandWrittenLayout.RegisterRoot(value); } }
            internal object LoadDataTemplate() => page.CreateStudentCell();
        }
    }
}
