/*
 * Shows one note: the therapist name, the note's local time, and its text rendered as HTML. A back
 * button returns to the ReactiveAdmin screen through the fragment-switch callback. The three
 * values travel in the fragment's Arguments bundle, set by NewInstance and read back through
 * private properties, so they are available again when Android recreates the fragment. Views are
 * looked up in OnCreateView and filled in OnViewCreated. The back handler is attached only between
 * OnResume and OnPause.
 */
using QuadeVio.Catalyst.Extensions;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;
using Android.Webkit;
using Android.Graphics;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetNoteDetailFragment : BaseFragment
    {
        private TextView nameLabel;
        private Button backButton;
        private WebView notesView;
        private TextView title;
        private SelectFragmentDelegate ChangeFragment;

        public TargetNoteDetailFragment()
        {
        }

        public TargetNoteDetailFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// The therapistName argument ends up after "Therapist: " in the name label. The localTime argument
        /// is what fills the title label.
        /// </summary>
        public static TargetNoteDetailFragment NewInstance(string therapistName, string note, string localTime)
        {
            var fragment = new TargetNoteDetailFragment { Arguments = new Bundle() };
            fragment.Arguments.PutString("title", therapistName);
            fragment.Arguments.PutString("note", note);
            fragment.Arguments.PutString("localTime", localTime);
            return fragment;
        }
        /// <summary>
        /// Each property reads the bundle on every access, so Arguments must have been set through
        /// NewInstance before the view is filled.
        /// </summary>
        string LocalTime
        {
            get { return Arguments.GetString("localTime"); }
        }
        string TherapistName
        {
            get { return Arguments.GetString("title"); }
        }
        string Note
        {
            get { return Arguments.GetString("note"); }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            nameLabel.Text = "Therapist: " + TherapistName;
            this.title.Text = LocalTime;
            // Wrapping the note in a paragraph makes the WebView render it as HTML. The
            // HTML is passed as plain UTF-8 text.
            notesView.LoadDataWithBaseURL(null, "<p>" + Note + "</p>",
                                        "text/html", "UTF-8", null);
            notesView.VerticalScrollBarEnabled = true;
            // A transparent background lets the screen's own background show behind the note.
            notesView.SetBackgroundColor(Color.Transparent);

            // TextZoom is a percentage, so 90 draws the note at nine tenths of the default text
            // size.
            notesView.Settings.TextZoom = 90;
        }

        public void SetCallBack(SelectFragmentDelegate changeFragment)
        {
            ChangeFragment = changeFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_targetnotedetail, container, false);
            nameLabel = view.FindViewById<TextView>(Resource.Id.nameLabel);
            backButton = view.FindViewById<Button>(Resource.Id.backButton);
            notesView = view.FindViewById<WebView>(Resource.Id.noteLabel);
            title = view.FindViewById<TextView>(Resource.Id.titleLabel);
            return view;
        }

        void BackClick(object sender, EventArgs e)
        {
            // ReactiveAdmin names the screen to go back to, and the empty strings carry no extra
            // data. ChangeFragment must have been set through SetCallBack before the button is
            // pressed.
            ChangeFragment(MenuOption.ReactiveAdmin, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public override void OnResume()
        {
            base.OnResume();
            backButton.Click += BackClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (backButton != null)
            {
                backButton.Click -= BackClick;
            }
        }

        public override void OnDestroy()
        {
            nameLabel.NullSafeDispose();
            backButton.NullSafeDispose();
            notesView.NullSafeDispose();
            title.NullSafeDispose();
            nameLabel = null;
            backButton = null;
            notesView = null;
            title = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
