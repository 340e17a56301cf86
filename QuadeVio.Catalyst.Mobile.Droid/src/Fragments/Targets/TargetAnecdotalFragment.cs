/*
 * Lets the user write a free-text anecdotal note for the current target, submit it as a scored
 * record, and keep an unsaved draft between visits. OnViewCreated restores any draft held in
 * temporary storage under the target id. OnResume attaches the save handler; OnPause detaches it
 * and, unless the note was submitted, logs a SaveAnecdotalTargetDraft command with the current
 * text. Submitting logs a RemoveAnecdotalTargetDraft command and hands a RecordAnecdote to
 * TeachingService for scoring.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain;
using Android.Graphics;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetAnecdotalFragment : BaseTargetFragment
    {
        private View anecdotalContent;
        /// <summary>
        /// Set once the note is submitted; it stops OnPause from logging the text as a draft again.
        /// </summary>
        private bool isSaved;
        private EditText noteText;
        private Button save;
        private User user;
        private Student student;

        public TargetAnecdotalFragment()
        {
        }

        public TargetAnecdotalFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.target_anecdote_view, container, false);
            Initialize(view);

            save = view.FindViewById<Button>(Resource.Id.saveButton);
            // Clearing the transformation method keeps the caption's letter case as written in the
            // layout.
            save.TransformationMethod = null;

            noteText = view.FindViewById<EditText>(Resource.Id.noteText);
            noteText.SetBackgroundColor(Color.Transparent);

            anecdotalContent = view.FindViewById<View>(Resource.Id.anecdotalContent);
            // This background is detached again in OnDestroy before the view is disposed.
            anecdotalContent.Background = GetAnecdotalBackground();

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // User and student are captured here and used later by Saved and OnPause, so OnPause
            // depends on this step having run.
            user = TeachingService.Instance.User;
            student = TeachingService.Instance.Student;

            // A draft stored for this target id refills the note; with none, the field keeps its
            // layout default.
            var storage = AppSingleton.Repository.GetTemporaryStorage(target.TargetId);
            if (storage != null)
            {
                this.noteText.Text = storage.RetrieveData<string>();
            } 

            // Passes false for both flags, where the accuracy screen passes true.
            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), false, false);
            LoadChildFragment(dataFragment, Resource.Id.dataView, "dataframe");
        }

        public static TargetAnecdotalFragment NewInstance()
        {
            var frag = new TargetAnecdotalFragment();

            return frag;
        }

        private void Saved(object sender, EventArgs e)
        {
            // An empty note does nothing: no record and no draft removal. isSaved also stays
            // false, so OnPause still logs the empty text as a draft.
            if (!string.IsNullOrEmpty(this.noteText.Text))
            {
                MainApplication.Instance.ToggleKeyBoard();

                // Each submission gets a fresh Guid and carries the session mode and the student's
                // time-zone offset.
                var record = new RecordAnecdote(this.target.TargetId, user.PortalUserId, Guid.NewGuid(), this.noteText.Text, TeachingService.Instance.SessionMode, student.TimeZoneOffset, true);
                var removeDraft = new RemoveAnecdotalTargetDraft(this.target.TargetId);
                CommandLogService.Instance.AddToCommandLog(removeDraft, user.PortalUserId, user.OrganizationId);

                // Set before scoring so that a pause following the score finds the note submitted
                // and skips the draft save.
                isSaved = true;

				TeachingService.Instance.ScoreTarget(record, true);
            }
        }


        private Drawable GetAnecdotalBackground()
        {
            return MainApplication.Instance.GetDrawable(Resource.Drawable.anecdote, 605, 300);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed on resume and removed on pause, so the handler is attached at most once
            // while the fragment is visible.
            save.Click += Saved;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (save != null)
            {
                save.Click -= Saved;
            }

            if (!isSaved)
            {
                // Logged on every pause without a submit, including when the text is empty.
                var saveDraft = new SaveAnecdotalTargetDraft(this.target.TargetId, this.noteText.Text);
                CommandLogService.Instance.AddToCommandLog(saveDraft, user.PortalUserId, user.OrganizationId);
            }
        }

        public override void OnDestroy()
        {
            if (anecdotalContent != null)
            {
                // The background is detached before the views are disposed and their references
                // cleared.
                anecdotalContent.Background = null;
            }

            save.NullSafeDispose();
            noteText.NullSafeDispose();
            anecdotalContent.NullSafeDispose();
            
            save = null;
            anecdotalContent = null;
            noteText = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
