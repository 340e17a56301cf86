/*
 * Runs one trial card of a preference session: a single button showing one preference item whose
 * engagement is toggled by taps. Update loads a SingleItem, resets the status to NotStarted, and
 * repaints the card in its inactive style on the UI thread. Taps are refused with a warning dialog
 * until Enable is called. After that, each tap alternates between Engaging and Disengaging,
 * changes the background, and raises OnSelected with the item and the new status.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class SingleItemFragment : ActionViewFragment
    {
        #region Public Methods
        /// <summary>
        /// Create new create instance of fragment class
        /// </summary>
        /// <returns>Fragment object</returns>
        public static SingleItemFragment NewInstance()
        {
            var fragment = new SingleItemFragment();
            return fragment;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Callback when the view is created
        /// </summary>
        /// <param name="view"></param>
        /// <param name="savedInstanceState"></param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // HelpMessage is set after the base call, so this card's text is the value left in
            // place.
            HelpMessage = "* Tap card to start and stop engagement timer (engagement/disengagement)..";
        }

        /// <summary>
        /// Handles creating the view
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.single_horizontal, container, false);
            // The button is cached here because Update, the click wiring, and OnDestroy all use
            // it.
            label = view.FindViewById<Button>(Resource.Id.label);
            label.TransformationMethod = null;
            return view;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Raised from HandleAction on every accepted tap.
        /// </summary>
        public override event ActionViewEventHandler OnSelected;
        #endregion

        #region Properties
        private PreferenceItemViewModel item;
        private Button label;
        private InteractionStatus status;

        /// <summary>
        /// Returns null before the first Update. Each read marks the item as Selected and returns a
        /// new one-element array.
        /// </summary>
        public override PreferenceItemViewModel[] TrialItems
        {
            get
            {
                if (item == null)
                {
                    return null;
                }

                item.Selected = true;
                return new[] {item};
            }
        }

        private bool enabled;

        /// <summary>
        /// The selected preference item
        /// </summary>
        public override PreferenceItemViewModel SelectedItem { get; set; }
        #endregion

        #region Overrides

        public override void Update(IData data)
        {
            // Anything other than a SingleItem, including null, fails the pattern test and throws
            // InvalidDataException.
            if (!(data is SingleItem items))
            {
                throw new System.IO.InvalidDataException("Data type is not correct");
            }

            item = items.Item;
            // The item and status change on the calling thread, while the visual reset is posted
            // to the UI thread.
            status = InteractionStatus.NotStarted;
            Activity.RunOnUiThread(() =>
            {
                label.SetBackgroundResource(Resource.Drawable.button_item_red_grey);
                // The enabled flag is reset when the posted action runs, not when Update returns.
                // An Enable call that arrives before that action runs is therefore cleared again.
                enabled = false;

                label.Text = item.Name;
            });

        }

        public override void Enable()
        {
            // Only this call sets enabled to true, which is what lets HandleAction accept taps.
            enabled = true;
        }

        public override void SessionStarted()
        {
            // Room for implementation if we need it
        }

        public override void OnResume()
        {
            base.OnResume();
            label.Click += HandleAction;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (label != null)
            {
                label.Click -= HandleAction;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true when the tap must be ignored, and shows a warning dialog in that case.
        /// </summary>
        private bool CheckAndAlertIfNotEnabled()
        {
            if (!enabled)
            {
                var builder = new Android.App.AlertDialog.Builder(Activity)
                    .SetMessage("You must click the items presented button before selecting a choice")
                    .SetTitle("Warning")
                    .SetPositiveButton("Ok", (sender, args) => { });
                builder.Create();
                builder.Show();
            }

            return !enabled;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Press callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleAction(object sender, EventArgs e)
        {
            if (CheckAndAlertIfNotEnabled())
            {
                return;
            }

            // NotStarted and Disengaging both move to Engaging, and Engaging moves to Disengaging.
            // Tapping three times gives Engaging (blue_fat), then Disengaging (blue_halfmoon),
            // then Engaging again.
            if (status != InteractionStatus.Engaging)
            {
                status = InteractionStatus.Engaging;
                label.SetBackgroundResource(Resource.Drawable.button_blue_fat);
            }
            else
            {
                status = InteractionStatus.Disengaging;
                label.SetBackgroundResource(Resource.Drawable.button_blue_halfmoon);
            }

            // Listeners receive the same item that TrialItems returns, together with the status
            // just set.
            OnSelected(this, new ActionViewEventArgs(item, status));
        }
        #endregion

        #region IDisposable Support
        public override void OnDestroy()
        {
            // The label is disposed and cleared before the base teardown, and the fragment
            // disposes itself last.
            label.NullSafeDispose();
            label = null;

            base.OnDestroy();
            Dispose();
        }
        #endregion
    }
}
