/*
 * Adds or edits the note attached to a session and records the save as a command. The session id
 * travels in the fragment's Arguments as a string. OnCreateView caches the views. OnViewCreated
 * loads any existing session from the repository to fill the note and switch the title to edit
 * mode. The save button is wired in OnResume and unwired in OnPause; it queues a SaveFANote
 * command in the command log and then dismisses the dialog.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.App;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using QuadeVio.Catalyst.Domain.Assessments;
    using QuadeVio.Catalyst.Extensions;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
    using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
    using QuadeVio.Catalyst.Infrastructure.V1.Commands;
    using JavaObject = Java.Lang.Object;

    public class FaNoteDialog : ChildFragmentDialog
    {
        private const string SessionIdKey = "session_key";
        private Button saveButton;
        private EditText editNote;
        private TextView title;
        /// <summary>
        /// Parses the id from Arguments on each read; a missing, empty or malformed string yields
        /// Guid.Empty.
        /// </summary>
        private Guid SessionId => Guid.TryParse(this.Arguments.GetString(SessionIdKey, ""), out var id) ? id : Guid.Empty;

        public FaNoteDialog()
        {

        }
        public FaNoteDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
        public static FaNoteDialog NewInstance(string sessionId = "")
        {
            // Kept in Arguments, so the id is still there whenever SessionId is read after
            // NewInstance returns.
            var instance = new FaNoteDialog { Arguments = new Bundle() };
            instance.Arguments.PutString(SessionIdKey, sessionId);
            return instance;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            this.title.Text = "Add Note";
            // The title starts as "Add Note". Only when the repository returns a session does the
            // existing note fill the box and the title change to "Edit Note".
            var note = AppSingleton.Repository.GetSessionsById(this.SessionId);
            if(note != null)
            {
                this.editNote.Text = note.Note;
                this.title.Text = "Edit Note";
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Dialog_Fragment_FaNote, container, false);
            this.Dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            this.Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            this.saveButton = view.FindViewById<Button>(Resource.Id.ib_close_dialog);
            this.editNote = view.FindViewById<EditText>(Resource.Id.entry_note);
            this.title = view.FindViewById<TextView>(Resource.Id.tv_note_title);
            this.saveButton.TransformationMethod = null;

            return view;
        }

        private void SaveClick(object sender, EventArgs e)
        {
            // Saves whatever the box holds, including empty text, against the parsed session id.
            // The command is logged with the current user's portal and organization ids, and the
            // dialog closes afterwards.
            var saveFaNote = new SaveFANote(this.SessionId, this.editNote.Text);
            CommandLogService.Instance.AddToCommandLog(saveFaNote,
                TeachingService.Instance.User.PortalUserId,
                TeachingService.Instance.User.OrganizationId);

            this.Dismiss();
        }

        public override void OnPause()
        {
            base.OnPause();

            if (this.saveButton != null)
            {
                this.saveButton.Click -= this.SaveClick;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            this.saveButton.Click += this.SaveClick;
        }

        public override void OnDestroy()
        {
            this.editNote.NullSafeDispose();
            this.saveButton.NullSafeDispose();
            this.title.NullSafeDispose();
            this.title = null;
            this.editNote = null;
            this.saveButton = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
