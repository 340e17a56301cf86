/*
 * Shows the program name and the program instructions for the teaching session's current target.
 * OnViewCreated loads all of the student's targets from the repository, picks the one whose
 * TargetId matches the current target, and reads ProgramInstructions and ProgramName from it. The
 * instructions are rendered as HTML in a WebView. The back button returns to the teaching screen
 * through the delegate set by SetCallBack.
 */
using System;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
  public class ProgramInstructionsFragment : Fragment
  {
    private TextView titleLabel;
    private TextView instructionTitleLabel;
    private Button backButton;
    private WebView instructionWeb;
    private string programInstructionsText;
    private string programName;
    private SelectFragmentDelegate ChangeFragment;
    private int animationWidth = 600;

    public ProgramInstructionsFragment() { }

    public ProgramInstructionsFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

    public static ProgramInstructionsFragment NewInstance()
    {
      var fragment = new ProgramInstructionsFragment();
      return fragment;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
      base.OnViewCreated(view, savedInstanceState);

      var selectedTarget = TeachingService.Instance.CurrentTarget;
      var student = TeachingService.Instance.Student;
      // FirstOrDefault yields null when no target matches, and the next line would then throw; the
      // current target must therefore appear in the student's repository list.
      var targetFull = AppSingleton.Repository.GetTargetsByStudent(student.StudentCaseId).Where(x => x.TargetId == selectedTarget.TargetId).FirstOrDefault();
      programInstructionsText = targetFull.ProgramInstructions;
      programName = targetFull.ProgramName;

      instructionTitleLabel.Text = "Program Instructions for " + programName;

      // The instructions are inserted as-is inside a div that sets Helvetica at 100 percent, so
      // any markup they contain is rendered.
      var fontHtml = "<div style=\"font-family:Helvetica; font-size: 100%\">" + programInstructionsText + "</div>";
      instructionWeb.VerticalScrollBarEnabled = true;
      instructionWeb.SetBackgroundColor(Color.Transparent);
      // With a null base URL and explicit UTF-8 encoding, the HTML is decoded as UTF-8; the final
      // null leaves the history URL unset.
      instructionWeb.LoadDataWithBaseURL(null, fontHtml, "text/html", "UTF-8", null);
      // The 90 percent text zoom scales the rendered text down, on top of the 100 percent font
      // size set in the div.
      instructionWeb.Settings.TextZoom = 90;
    }

    public void SetCallBack(SelectFragmentDelegate changeFragment)
    {
      ChangeFragment = changeFragment;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = inflater.Inflate(Resource.Layout.fragment_program_instructions, container, false);
      titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);
      backButton = view.FindViewById<Button>(Resource.Id.backButton);
      instructionWeb = view.FindViewById<WebView>(Resource.Id.programInstructionText);
      instructionTitleLabel = view.FindViewById<TextView>(Resource.Id.instructionTitleLabel);
      return view;
    }

    /// <summary>
    /// The delegate is invoked without a check, so SetCallBack must be called before the screen is
    /// used.
    /// </summary>
    void BackClick(object sender, EventArgs args)
    {
      ChangeFragment(MenuOption.Teaching);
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
    /// Disposes the labels, the button and the WebView, then nulls them before the base teardown.
    /// </summary>
    public override void OnDestroy()
    {
      instructionTitleLabel.NullSafeDispose();
      titleLabel.NullSafeDispose();
      backButton.NullSafeDispose();
      instructionWeb.NullSafeDispose();

      titleLabel = null;
      backButton = null;
      instructionWeb = null;
      instructionTitleLabel = null;
      base.OnDestroy();
      this.Dispose();
    }
  }
}
