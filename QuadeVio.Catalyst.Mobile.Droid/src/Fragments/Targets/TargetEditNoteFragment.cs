/*
 * Lets the user type a note for the current target and queue it as an AddTargetNote command.
 * OnCreateView finds the views and slides the text box in from the left. OnViewCreated reads the
 * user, student and target from TeachingService and marks the note menu as active. OnResume and
 * OnPause attach and detach the two button handlers, and both buttons finish by passing
 * MenuOption.Summary to the navigation delegate.
 */
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetEditNoteFragment : BaseFragment
    {
        /// <summary>
        /// Screen name passed to both TrackAction calls in this fragment.
        /// </summary>
        private const string PageNameAnalytics = "TargetEditNoteFragment";
        private Button backButton;
        private Button saveButton;
        private EditText editNoteText;
        private QuadeVio.Catalyst.Domain.User user;
        private QuadeVio.Catalyst.Domain.Student student;
        private QuadeVio.Catalyst.Domain.Target target;
        /// <summary>
        /// Set through SetCallBack and invoked without a null check, so it must be assigned before
        /// either button can be clicked.
        /// </summary>
        private SelectFragmentDelegate ChangeFragment;
        /// <summary>
        /// Slide distance before density scaling; OnCreateView multiplies it by the screen density
        /// to get pixels.
        /// </summary>
        private int animationWidth = 600;

        public TargetEditNoteFragment() { }
        public TargetEditNoteFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public static TargetEditNoteFragment NewInstance()
        {
            var fragment = new TargetEditNoteFragment { };
            return fragment;
        }

        public void SetCallBack(SelectFragmentDelegate changeFragment)
        {
            ChangeFragment = changeFragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            user = TeachingService.Instance.User;
            student = TeachingService.Instance.Student;
            target = TeachingService.Instance.CurrentTarget;
            // Records the note screen as the current target menu option on the shared service.
            TeachingService.Instance.TargetMenu = MenuOption.Note;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.cz_addtargetnote, container, false);
            saveButton = view.FindViewById<Button>(Resource.Id.btn_save);
            backButton = view.FindViewById<Button>(Resource.Id.btn_back);
            editNoteText = view.FindViewById<EditText>(Resource.Id.et_changeduration);

            // so that we have lower case letters.
            saveButton.TransformationMethod = null;
            backButton.TransformationMethod = null;

            // Converts the slide distance to pixels so it matches across screen densities, e.g.
            // 600 at density 2.0 gives 1200.
            var scaledAnimationWidth = (int)(animationWidth * DeviceSingleton.Instance.DeviceInfo.Density);
            // The field starts a full slide width off to the left and moves into place over 900
            // ms; FillAfter keeps it at the end position.
            var slidefromLeft = new TranslateAnimation(0 - scaledAnimationWidth, 0, 0, 0) { Duration = 900, FillAfter = true };

            editNoteText.StartAnimation(slidefromLeft);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so they are attached only while the
            // fragment is resumed and are not added twice across resume cycles.
            saveButton.Click += SaveNoteClick;
            backButton.Click += BackClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (saveButton != null)
            {
                saveButton.Click -= SaveNoteClick;
            }

            if (backButton != null)
            {
                backButton.Click -= BackClick;
            }
        }

        private void BackClick(object sender, EventArgs e)
        {
            analyticsService.TrackAction(PageNameAnalytics, "BackClick");
            ChangeFragment(MenuOption.Summary, "", "", "", "", "", "");
        }

        public void SaveNote()
        {
            analyticsService.TrackAction(PageNameAnalytics, "SaveNote");
            // Empty text queues nothing and leaves the user on this screen; whitespace-only text
            // is not empty here and would be saved.
            if (!string.IsNullOrEmpty(editNoteText.Text))
            {
                var command = new AddTargetNote(target.TargetId, user.PortalUserId, editNoteText.Text, student.TimeZoneOffset, null);

                // The command is added to the command log under the user's portal and organization
                // ids, and navigation back to the summary happens only after that.
                CommandLogService.Instance.AddToCommandLog(command, user.PortalUserId, user.OrganizationId);

                ChangeFragment(MenuOption.Summary, "", "", "", "", "", "");
            }
        }

        private void SaveNoteClick(object sender, EventArgs e)
        {
            SaveNote();
        }

        public override void OnDestroy()
        {
            // Disposes the Java-backed views and drops the references before the base teardown;
            // the final Dispose releases the fragment's own managed peer.
            backButton.NullSafeDispose();
            saveButton.NullSafeDispose();
            editNoteText.NullSafeDispose();
            backButton = null;
            saveButton = null;
            editNoteText = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
