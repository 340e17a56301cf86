/*
 * What the code-built layout of StudentDetailPhone (StudentDetailPhone.cs, StudentDetailPhone.PlaylistCellTemplate.cs) uses but does not
 * declare: the page as "root", the "trial data fetched" label, and the playlist template loader.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.StudentSelection.Phone
{
    public partial class StudentDetailPhone
    {
        private ContentPage root;
        private Label TrialDataFetchedText;

        private sealed partial class PlaylistCellTemplate
        {
            internal object[] parentValues;
        }

        private sealed class PlaylistTemplateLoader
        {
            internal StudentDetailPhone root;
            internal object LoadDataTemplate() => new PlaylistCellTemplate { parentValues = HandWrittenLayout.RegisterRoot(root) }.LoadDataTemplate();
        }
    }
}
