/*
 * What ListStudentsTablet's code-built cells use but do not declare, and their wiring: the student cell
 * (ListStudentsTablet.StudentCell.cs) looks "root" up in its parent chain; it and the playlist cell
 * (ListStudentsTablet.PlaylistCell.cs) become the item
 * templates of the XAML's lists once the page has its view model.
 */
using Xamarin.Forms;

namespace QuadeVio.Catalyst.StudentSelection.Tablet
{
    public partial class ListStudentsTablet
    {
        private sealed partial class StudentCellTemplate
        {
            internal object[] parentValues;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindableLayout.GetItemTemplate(AllStudentsList) != null)
                return;
            BindableLayout.SetItemTemplate(AllStudentsList, new DataTemplate(() => new StudentCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate()));
            BindableLayout.SetItemTemplate(PlaylistsList, new DataTemplate(LoadPlaylistCellTemplate));
        }
    }
}
