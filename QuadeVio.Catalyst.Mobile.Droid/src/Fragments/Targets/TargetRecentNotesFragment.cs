/*
 * Shows the notes recorded for the teaching service's current target in a list that slides in from
 * the left, and turns taps into navigation requests through a delegate handed in by SetCallBack.
 * OnCreateView inflates the layout, finds the views and starts the slide animation. OnViewCreated
 * binds an AddNoteAdapter built from the target's id. OnResume and OnPause attach and detach the
 * click handlers, and OnDestroy disposes the adapter and views. SetCallBack has to be called
 * before the user can tap anything, because every click handler calls ChangeFragment without
 * checking it.
 */
using System;
using Android.Content;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    using Android.Content.Res;
    using Android.OS;
    using Android.Views;
    using Android.Views.Animations;
    using Android.Widget;
    using Domain;
    using Infrastructure.Services;

    public class TargetRecentNotesFragment : BaseFragment
    {
        private const string PageNameAnalytics = "TargetRecentNotesFragment";
        /// <summary>
        /// Slide distance in density-independent units, converted to pixels in OnCreateView; for
        /// example, density 1.5 gives 900 pixels.
        /// </summary>
        private int animationWidth = 600;

        private Button addButton;
        private ListView noteList;
        private Target target;
        private AddNoteAdapter addNoteAdapter;

        private Button backButton;

        /// <summary>
        /// Stays null until SetCallBack is called.
        /// </summary>
        private SelectFragmentDelegate ChangeFragment;

        public TargetRecentNotesFragment()
        {
        }

        public TargetRecentNotesFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(
            handle, transfer)
        {
        }

        public static TargetRecentNotesFragment NewInstance()
        {
            var targetNotesFragment = new TargetRecentNotesFragment();
            return targetNotesFragment;
        }

        public void SetCallBack(SelectFragmentDelegate changeFragment)
        {
            ChangeFragment = changeFragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The adapter needs target.TargetId, so CurrentTarget must already be set when the
            // view is created.
            target = TeachingService.Instance.CurrentTarget;
            addNoteAdapter = new AddNoteAdapter(Activity, target.TargetId);
            // noteList is found in OnCreateView, which runs before OnViewCreated, so it is already
            // assigned here.
            noteList.Adapter = addNoteAdapter;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_note_landing, container, false);
            addButton = view.FindViewById<Button>(Resource.Id.fnl_add_note_button);
            backButton = view.FindViewById<Button>(Resource.Id.fnl_back_button);
            noteList = view.FindViewById<ListView>(Resource.Id.fnl_list);

            var scaledAnimationWidth = (int) (animationWidth * DeviceSingleton.Instance.DeviceInfo.Density);
            // The list starts scaledAnimationWidth pixels to the left of its place and moves back
            // over 900 ms, and FillAfter keeps it at the end position once the animation is done.
            TranslateAnimation anim = new TranslateAnimation(-(0 + scaledAnimationWidth), 0, 0, 0);
            anim.Duration = 900;
            anim.FillAfter = true;
            noteList.StartAnimation(anim);

            return view;
        }

        void NoteListClick(object sender, AdapterView.ItemClickEventArgs eventArgs)
        {
            analyticsService.TrackAction(PageNameAnalytics, "NoteListClick");
            var selectedNote = addNoteAdapter[eventArgs.Position];

            // Stays empty when the note's author id is not a key in the adapter's PortalUsers map.
            string caseManagerName = "";

            if(addNoteAdapter.PortalUsers.ContainsKey(selectedNote.PortalUserId))
            {
                caseManagerName = addNoteAdapter.PortalUsers[selectedNote.PortalUserId];
            }

            // The ViewNotes screen gets the author name, the note text and the local time in the
            // "g" format (short date plus short time); the last three slots are empty.
            ChangeFragment(MenuOption.ViewNotes, caseManagerName, selectedNote.Text,
                selectedNote.LocalTime.ToString("g"), "", "", "");
        }

        private void BackClick(object sender, EventArgs args)
        {
            analyticsService.TrackAction(PageNameAnalytics, "BackClick");
            ChangeFragment(MenuOption.Target, "", "", "", "", "", "");
        }

        private void AddNoteClick(object sender, EventArgs args)
        {
            analyticsService.TrackAction(PageNameAnalytics, "AddNoteClick");
            ChangeFragment(MenuOption.AddNote, "", "", "", "", "", "");
        }

        public override void OnResume()
        {
            base.OnResume();
            // Each resume adds one subscription and each pause removes it; without the removal in
            // OnPause, a second resume would make every click fire twice.
            noteList.ItemClick += NoteListClick;
            addButton.Click += AddNoteClick;
            backButton.Click += BackClick;
        }

        public override void OnPause()
        {
            base.OnPause();

            if (noteList != null)
            {
                noteList.ItemClick -= NoteListClick;
            }

            if (addButton != null)
            {
                addButton.Click -= AddNoteClick;
            }

            if (backButton != null)
            {
                backButton.Click -= BackClick;
            }
        }

        public override void OnDestroy()
        {
            // The adapter and views are disposed and then the fields are cleared, before the base
            // teardown and the fragment's own Dispose.
            addNoteAdapter.NullSafeDispose();
            addButton.NullSafeDispose();
            noteList.NullSafeDispose();
            backButton.NullSafeDispose();

             backButton = null;
             noteList = null;
             addButton = null;
             addNoteAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
