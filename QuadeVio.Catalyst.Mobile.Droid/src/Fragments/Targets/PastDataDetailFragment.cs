/*
 * Shows a title and an HTML description that were passed in through the fragment's arguments, with
 * a back button that returns to the past data list. NewInstance stores both strings in a Bundle.
 * Description and Title read them back, and OnViewCreated puts them into the label and the
 * WebView. Navigation goes through the delegate given to SetCallBack.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class PastDataDetailFragment : BaseFragment
  {
    const string PageNameAnalytics = "PastDataDetailFragment";
    private TextView titleLabel;
    private WebView description;
    private Button backButton;
    private SelectFragmentDelegate ChangeFragment;

    public PastDataDetailFragment() { }

    public PastDataDetailFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    /// <summary>
    /// The strings live in the arguments Bundle, which Android keeps when it recreates the
    /// fragment; filling the bundle after assigning it works because the fragment holds the same
    /// instance.
    /// </summary>
    public static PastDataDetailFragment NewInstance(string description, string title)
    {
      var bundle = new Bundle();
      var f = new PastDataDetailFragment { Arguments = bundle };
      bundle.PutString("description", description);
      bundle.PutString("title", title);
      return f;
    }

    public string Description { get { return Arguments.GetString("description"); } }

    public string Title { get { return Arguments.GetString("title"); } }

    public void SetCallBack(SelectFragmentDelegate changeFragment)
    {
      ChangeFragment = changeFragment;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);

      // The text is wrapped in a paragraph and loaded as HTML, so markup inside the description is
      // rendered rather than shown literally.
      description.LoadDataWithBaseURL(null, "<p>" + Description + "</p>", "text/html", "UTF-8", null);
      description.VerticalScrollBarEnabled = true;
      description.SetBackgroundColor(Color.Transparent);
      // Renders the text at 90 percent of its normal size, the same zoom used on the program
      // instructions screen.
      description.Settings.TextZoom = 90;
      titleLabel.Text = Title;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fragment_pastDataDetail, container, false);
      description = view.FindViewById<WebView>(Resource.Id.description);
      backButton = view.FindViewById<Button>(Resource.Id.backButton);
      titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
      return view;
    }

    public override void OnPause()
    {
      base.OnPause();
      if (backButton != null)
        backButton.Click -= BackClick;
    }

    public override void OnResume()
    {
      base.OnResume();
      backButton.Click += BackClick;
    }

    /// <summary>
    /// SetCallBack must have been called before the first click, because the delegate is invoked
    /// without a null check.
    /// </summary>
    void BackClick(object sender, EventArgs e)
    {
      analyticsService.TrackAction(PageNameAnalytics, "BackClick");
      ChangeFragment(MenuOption.PastDataList);
    }

    /// <summary>
    /// Releases the native view wrappers and clears the fields before the base teardown.
    /// </summary>
    public override void OnDestroy()
    {
      backButton.NullSafeDispose();
      description.NullSafeDispose();
      titleLabel.NullSafeDispose();

      titleLabel = null;
      backButton = null;
      description = null;
      base.OnDestroy();
      this.Dispose();
    }
  }
}
