/*
 * Tablet variant of the documents screen. It supplies a large background drawable and inflates the
 * MainPage layout before running the base Initialize. It overrides opening an item and back
 * navigation so the back button's visibility follows whether the chosen document is a folder and
 * whether a parent folder remains.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using System;
using QuadeVio.Catalyst.Mobile.Droid.Activities.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Activities;

/// <summary>
/// DocumentsTabletActivity
/// </summary>
[Activity(Label = "DocumentsTabletActivity", Theme = "@style/LegacyTheme",
    WindowSoftInputMode = Android.Views.SoftInput.AdjustResize)]
public class DocumentsTabletActivity : DocumentsActivity
{
   
    protected override Drawable GetResource()
    {
        // Requests the large background scaled to 1280 by 935.
        return MainApplication.Instance.GetDrawable(Resource.Drawable.backgroundLarge, 1280, 935);
    }

    public DocumentsTabletActivity()
    {

    }

    public DocumentsTabletActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // The view field is assigned and set as content before Initialize runs.
        view = LayoutInflater.Inflate(Resource.Layout.MainPage, null);
        
        SetContentView(view);

        Initialize();
    }

    /// <summary>
    /// Hides the back button for files and shows it for folders, then ChangeFragment displays the
    /// document in either case.
    /// </summary>
    protected override void LoadFile(Document document)
    {
        if (documentList != null)
        {
            if (!document.IsFolder)
            {
                backButton.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                backButton.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        ChangeFragment(document);

    }

    /// <summary>
    /// Leaves the current folder and loads its parent. Once no parent remains, the button is made
    /// Invisible, which keeps its layout space, unlike Gone in LoadFile.
    /// </summary>
    protected override void BackClick(object sender, EventArgs e)
    {
        documentList.InsideFolder = false;
        if (documentList != null)
        {
            documentList.LoadParentFolder();
            if (!documentList.ParentFolderAvailable)
            {
                backButton.Visibility = Android.Views.ViewStates.Invisible;
            }
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Dispose();
    }
}
