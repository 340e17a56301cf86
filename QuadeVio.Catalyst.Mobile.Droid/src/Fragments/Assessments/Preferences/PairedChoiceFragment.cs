/*
 * Presents a paired preference trial as two buttons, one for each item of the pair, and reports
 * which one the user picks. Update loads a pair, shows its names, clears both selections and
 * disables input until Enable is called. A tap while input is disabled shows a warning and is
 * otherwise ignored. An accepted tap selects that button, deselects the other and raises
 * OnSelected. The click handlers are attached in OnResume and removed in OnPause. TrialItems and
 * SelectedItem are derived from the buttons' Selected flags.
 */
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    /// <summary>
    /// UI for paired item assessment.
    /// </summary>
    public class PairedChoiceFragment : ActionViewFragment
    {
        /// <summary>
        /// This is false after each Update and true after Enable, and the click handlers check it
        /// before acting.
        /// </summary>
        bool enabled;
        Button leftButton;

        /// <summary>
        /// Update sets this field. It is also set, to null, when Update receives the wrong data
        /// type, because the cast result is stored before the check.
        /// </summary>
        PairedItem pair;
        Button rightButton;

        /// <summary>
        /// The event is raised on every accepted click, including a second click on the button that
        /// is already selected.
        /// </summary>
        public override event ActionViewEventHandler OnSelected;

        public PairedChoiceFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public PairedChoiceFragment()
        {
        }

        public static PairedChoiceFragment NewInstance()
        {
            var fragment = new PairedChoiceFragment { };
            return fragment;
        }

        //Set up fragment, assign all variables
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_choice_buttons, container, false);

            leftButton = view.FindViewById<Button>(Resource.Id.leftmost_button);
            rightButton = view.FindViewById<Button>(Resource.Id.rightmost_button);

            leftButton.SetBackgroundResource(Resource.Drawable.choiceOption);
            rightButton.SetBackgroundResource(Resource.Drawable.choiceOption);

            // Clearing the transformation method shows the item names with their own letter case
            // instead of any transformation, such as all caps, that the theme applies.
            rightButton.TransformationMethod = null;
            leftButton.TransformationMethod = null;

            HelpMessage = "";

            return view;
        }

        //Returns both items of the pair with their selection state
        public override PreferenceItemViewModel[] TrialItems
        {
            get
            {
                // Returns null before any pair has been loaded and after OnDestroy has cleared the
                // buttons.
                if (pair == null || leftButton == null || rightButton == null)
                {
                    return null;
                }

                var items = new PreferenceItemViewModel[]
                {
                    pair.LeftItem,
                    pair.RightItem
                };

                // Each read copies the buttons' current state onto the pair's own item objects, so
                // calling the getter changes those items.
                items[0].Selected = leftButton.Selected;
                items[1].Selected = rightButton.Selected;

                return items;
            }

        }

        public override PreferenceItemViewModel SelectedItem
        {
            get
            {
                if (TrialItems != null)
                {
                    // The click handlers never leave both buttons selected, so at most one item
                    // can match.
                    return TrialItems.FirstOrDefault(x => x.Selected == true);
                }

                return null;
            }
            // Any assignment throws, because the selection comes only from the buttons.
            set =>
                throw new InvalidOperationException(
                    $"Cannot assign to {nameof(PreferenceItemViewModel)}");
        }

        //Assigns text from pair data to buttons
        public override void Update(IData data)
        {
            pair = data as PairedItem;

            if (pair == null)
            {
                throw new InvalidDataException("Data type is not correct");
            }

            // The reset is posted to the UI thread, so Update can be called from another thread.
            // It restores both buttons to unselected with the plain background, shows the new
            // names and clears enabled, so the next trial needs Enable again.
            Activity.RunOnUiThread(() =>
            {
                rightButton.Selected = false;
                leftButton.Selected = false;

                leftButton.SetBackgroundResource(Resource.Drawable.choiceOption);
                rightButton.SetBackgroundResource(Resource.Drawable.choiceOption);

                enabled = false;
                leftButton.Text = pair.LeftName;
                rightButton.Text = pair.RightName;
            });
        }

        public override void Enable()
        {
            enabled = true;
        }

        public override void SessionStarted()
        {
        }

        //Alerts User about unanswered assessment questions
        private bool CheckAndAlertIfNotEnabled()
        {
            // Returns true when the click must be ignored, and shows a warning dialog in that
            // case.
            if (!enabled)
            {
                var alertbox = new AlertDialog.Builder(Activity)
                    .SetMessage("You must click the items presented button before selecting a choice")
                    .SetTitle("Warning")
                    .SetPositiveButton("Ok", (sender, args) => { });

                alertbox.Create();
                alertbox.Show();
            }

            return !enabled;
        }

        //Fragment retains previous selection
        private void RightItemClick(object sender, EventArgs e)
        {
            if (CheckAndAlertIfNotEnabled())
            {
                return;
            }

            // The buttons change only when the selection moves to this side. The event below is
            // raised either way.
            if (!rightButton.Selected)
            {
                Activity.RunOnUiThread(() =>
                {
                    rightButton.Selected = true;
                    leftButton.Selected = false;

                    leftButton.SetBackgroundResource(Resource.Drawable.choiceOption);
                    rightButton.SetBackgroundResource(Resource.Drawable.choiceOption_selected);
                });
            }

            OnSelected(this, new ActionViewEventArgs(pair.RightItem, InteractionStatus.Completed));
        }

        //Fragment retains previous selection
        private void LeftItemClick(object sender, EventArgs e)
        {
            if (CheckAndAlertIfNotEnabled())
            {
                return;
            }

            if (!leftButton.Selected)
            {
                Activity.RunOnUiThread(() =>
                {
                    leftButton.Selected = true;
                    rightButton.Selected = false;

                    leftButton.SetBackgroundResource(Resource.Drawable.choiceOption_selected);
                    rightButton.SetBackgroundResource(Resource.Drawable.choiceOption);
                });
            }

            OnSelected(this, new ActionViewEventArgs(pair.LeftItem, InteractionStatus.Completed));
        }

        //AddButtonClicks
        public override void OnResume()
        {
            // The handlers are attached here and detached in OnPause, so each resume adds exactly
            // one subscription per button.
            base.OnResume();
            leftButton.Click += LeftItemClick;
            rightButton.Click += RightItemClick;
        }

        //RemoveButtonClicks
        public override void OnPause()
        {
            base.OnPause();

            // The null checks let OnPause run even when the buttons are null.
            if (leftButton != null)
            {
                leftButton.Click -= LeftItemClick;
            }

            if (rightButton != null)
            {
                rightButton.Click -= RightItemClick;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            leftButton.NullSafeDispose();
            rightButton.NullSafeDispose();

            // Clearing the buttons makes TrialItems, and with it SelectedItem, return null from
            // then on.
            leftButton = null;
            rightButton = null;
            Dispose();
        }
    }
}
