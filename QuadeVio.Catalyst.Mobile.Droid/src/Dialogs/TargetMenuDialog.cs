/*
 * Hosts a set of target-related screens inside one dialog, swapping child fragments in the
 * targetMenuFrame container. ChangeFragment removes the current child, creates the screen for the
 * requested MenuOption and gives it ChangeFragment as its callback, so each screen navigates by
 * asking the dialog for the next one. OnViewCreated opens the option last stored in
 * TeachingService, and the close button saves a note that is being edited before it dismisses.
 */
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using System;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;

namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    public class TargetMenuDialog : ChildFragmentDialog
	{
        #region Fields
    
        private Button closeButton;
        /// <summary>
        /// The child currently shown; ChangeFragment replaces it, and the close handler inspects
        /// it.
        /// </summary>
        private AndroidX.Fragment.App.Fragment fragment;

        #endregion Fields

        #region Constructors

        public TargetMenuDialog()
        {
        }

        public TargetMenuDialog(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion Constructors

        #region Method Override

        public static TargetMenuDialog NewInstance()
        {
            var fragment = new TargetMenuDialog();
            return fragment;
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Detail screens need a trial, title, detail or note text that only their caller
            // supplies, so on opening they fall back to their list: PastDataSteps and
            // PastDataDetail open PastData, and NoteDetail opens RecentNotes.
            var defaultMenuOption = TeachingService.Instance.MenuOption;
            if (defaultMenuOption == MenuOption.PastDataSteps || defaultMenuOption == MenuOption.PastDataDetail)
                defaultMenuOption = MenuOption.PastData;
            if (defaultMenuOption == MenuOption.NoteDetail)
                defaultMenuOption = MenuOption.RecentNotes;

            // The optional strings are left empty here, which is why the detail options were
            // mapped to their lists just above.
            ChangeFragment(defaultMenuOption);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = LayoutInflater.From(Activity).Inflate(Resource.Layout.menu_component, null);
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            //Resource Declaration
            closeButton = view.FindViewById<Button>(Resource.Id.clearButton);

            return view;
        }

        /// <summary>
        /// The optional strings are read only by the screens that need them: trialId and title by
        /// PastDataSteps, detail and title by PastDataDetail, and username, note and localtime by
        /// the note detail screen. Any option without a case below falls to the main menu list.
        /// </summary>
        public void ChangeFragment(MenuOption menuOption, string username = "", string note = "", string localtime = "", string trialId = "", string title = "", string detail = "")
        {
            // The old child is destroyed before the new one is created, so fragment always refers
            // to the screen being shown.
            RemoveFragment();

            switch (menuOption)
            {
                case MenuOption.PastData:
                    fragment = PastDataListFragment.NewInstance();
                    ((PastDataListFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                // These two options open the same list, and the paired cases below likewise share
                // a screen.
                case MenuOption.RecentNotes:
                case MenuOption.Notes: // the menu's "Notes"
                    fragment = TargetRecentNotesFragment.NewInstance();
                    ((TargetRecentNotesFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                case MenuOption.EditNote:
                case MenuOption.AddNote: // the notes list's add button
                    fragment = TargetEditNoteFragment.NewInstance();
                    ((TargetEditNoteFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                case MenuOption.PastDataSteps:
                    fragment = PastDataStepsListFragment.NewInstance(trialId, title);
                    ((PastDataStepsListFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                case MenuOption.PastDataDetail:
                    fragment = PastDataDetailFragment.NewInstance(detail, title);
                    ((PastDataDetailFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                case MenuOption.NoteDetail:
                case MenuOption.ViewNotes: // a tap on a note in the list
                    fragment = TargetNoteDetailFragment.NewInstance(username, note, localtime);
                    ((TargetNoteDetailFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                case MenuOption.ProgramInstructions:
                    fragment = ProgramInstructionsFragment.NewInstance();
                    ((ProgramInstructionsFragment)fragment).SetCallBack(ChangeFragment);
                    break;
                // Any option without its own case, including the main menu itself, shows the menu
                // list.
                default:
                    fragment = TargetMenuListFragment.NewInstance();
                    ((TargetMenuListFragment)fragment).SetCallBack(ChangeFragment);
                    break;
            }

            // Every screen is loaded into the same frame under the same tag.
            LoadChildFragment(fragment, Resource.Id.targetMenuFrame, "targetMenuFrame");
        }

        private void RemoveFragment()
        {
            if (fragment != null)
                DestroyFragment(fragment);
        }

        public override void OnPause()
        {
            base.OnPause();

            if (closeButton != null)
                closeButton.Click -= CloseMenuClick;
        }

        public override void OnResume()
        {
            base.OnResume();       
            closeButton.Click += CloseMenuClick;
        }

        /// <summary>
        /// Only the edit screen needs saving, so a note in progress is kept when the user leaves
        /// through the close button; other screens close without further action.
        /// </summary>
        private void CloseMenuClick(object sender, EventArgs e)
        {
            if (fragment is TargetEditNoteFragment)
            {
                ((TargetEditNoteFragment)fragment).SaveNote();
            }
            
            Dismiss();
        }

        #endregion Method Override

        #region Memory Management

        /// <summary>
        /// Only closeButton is held and released here; the current child fragment is not released
        /// in this method.
        /// </summary>
        public override void OnDestroy()
        {
            closeButton.NullSafeDispose();
            closeButton = null;

            base.OnDestroy();
            base.Dispose();
        }

        #endregion Memory Management
    }
}
