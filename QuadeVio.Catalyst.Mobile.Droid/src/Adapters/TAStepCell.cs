/*
 * Drives one task-analysis step row that is built outside an adapter: it inflates the step layout,
 * tracks plus/minus toggles on the buttons' own Selected flags, and reports each change through
 * StepAltered. A click toggles one button, clears the other when turned on and redraws both; when
 * ChoosePromptCode is set, ShowPicker may then ask for a prompt code before the event fires. The
 * popup handlers share menuprompts and selectionMade with ShowPicker. Callers set Name,
 * Description, Position and Active before calling LayoutSubViews, and call Dispose to detach
 * handlers and release the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Shared.EventHandlers;


namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class TAStepCell : IDisposable
    {
        /// <summary>
        /// Used only to anchor and create popup menus.
        /// </summary>
        private readonly Activity context;
        /// <summary>
        /// Full prompt list; ShowPicker filters it by Independent, and UpdateState looks ids up in
        /// it.
        /// </summary>
        private readonly IList<PromptCode> promptCodes;
        private Button btnMinus;
        private Button btnPlus;
        private TextView descriptionLabel;
        private TextView label;
        /// <summary>
        /// Prompts in the order they were added to the open popup, so a menu item id is an index
        /// into this list.
        /// </summary>
        private List<PromptCode> menuprompts;
        private PopupMenu popup;
        private TextView posLabel;
        /// <summary>
        /// Reset before each popup opens and set by PopupClick, so PopupDismiss can tell a closed
        /// menu from a chosen item.
        /// </summary>
        private bool selectionMade = false;



        public PromptCode CurrentSelectedPromptCode { get; set; }

        public View CellView { get; set; }

        /// <summary>
        /// Zero-based on input; LayoutSubViews adds one before showing it.
        /// </summary>
        public int Position { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool Active { get; set; }

        public bool ChoosePromptCode { get; set; }

        /// <summary>
        /// Starts with an empty delegate, so Invoke needs no null check even with no subscribers.
        /// </summary>
        public event TAStepScoredEventHandler StepAltered = delegate { };

        /// <summary>
        /// Only the two buttons are looked up here so their click handlers can be attached at once;
        /// the text views are found later in LayoutSubViews.
        /// </summary>
        public TAStepCell(Activity context, IList<PromptCode> promptCodes)
        {
            this.promptCodes = promptCodes;
            this.context = context;
            CellView = context.LayoutInflater.Inflate(Resource.Layout.cell_task_analysis, null);
            btnPlus = CellView.FindViewById<Button>(Resource.Id.btnPlus);
            btnMinus = CellView.FindViewById<Button>(Resource.Id.btnMinus);
            AddHandlers();
        }

        /// <summary>
        /// Handlers are removed before the views are disposed, and the fields are nulled afterwards
        /// so later calls cannot reach the released views.
        /// </summary>
        public void Dispose()
        {
            RemoveHandlers();
            descriptionLabel.NullSafeDispose();
            posLabel.NullSafeDispose();
            label.NullSafeDispose();
            btnMinus.NullSafeDispose();
            btnPlus.NullSafeDispose();
            CellView.NullSafeDispose();
            CellView = null;
            btnPlus = null;
            btnMinus = null;
            label = null;
            posLabel = null;
            descriptionLabel = null;
        }

        private void MinusBtnClick(object sender, EventArgs e)
        {
            // Toggling means a second tap turns minus off and leaves both buttons unselected,
            // which is reported as an unscored step.
            btnMinus.Selected = !btnMinus.Selected;
            if (btnMinus.Selected) {
                btnPlus.Selected = false;
            }

            SelectButtons();

            // Handle the click
            if (ChoosePromptCode) {
                // Minus draws from the non-independent prompt codes.
                ShowPicker(btnMinus, false);
            }
            else {
                FireAlteredEvent(null);
            }
        }

        private void PlusBtnClick(object sender, EventArgs e)
        {
            btnPlus.Selected = !btnPlus.Selected;
            if (btnPlus.Selected) {
                btnMinus.Selected = false;
            }

            SelectButtons();

            // Handle the click
            if (ChoosePromptCode) {
                // Plus draws from the independent prompt codes.
                ShowPicker(btnPlus, true);
            } else {
                FireAlteredEvent(null);
            }
        }

        /// <summary>
        /// Sets state without raising StepAltered: true selects plus and clears minus, false does
        /// the reverse, so exactly one button is on afterwards. An unknown id leaves
        /// CurrentSelectedPromptCode null, and a null id leaves it unchanged.
        /// </summary>
        public void UpdateState(bool cellState, Guid? promtpCodeId = null)
        {
            btnPlus.Selected = cellState;
            btnMinus.Selected = !cellState;
            SelectButtons();

            if (promtpCodeId != null) {
                CurrentSelectedPromptCode = promptCodes.FirstOrDefault(x => x.PromptCodeId == promtpCodeId.Value);
            }
        }

        /// <summary>
        /// Swaps each button's background between its on and off drawable to match its Selected
        /// flag.
        /// </summary>
        private void SelectButtons()
        {
            var plusDrawable = btnPlus.Selected
                ? Resource.Drawable.bt_step_toggle_on_plus_material
                : Resource.Drawable.bt_step_toggle_off_plus_material;

            var minusDrawable = btnMinus.Selected
                ? Resource.Drawable.bt_step_toggle_on_minus_material
                : Resource.Drawable.bt_step_toggle_off_minus_material;

            btnPlus.SetBackgroundResource(plusDrawable);
            btnMinus.SetBackgroundResource(minusDrawable);
        }

        /// <summary>
        /// Four outcomes. Both buttons off reports a cleared step. No matching prompts reports the
        /// score without a prompt. A single match is reported at once without a menu. Two or more
        /// open a popup anchored on the tapped button.
        /// </summary>
        private void ShowPicker(Button buttonToPresentFrom, bool independentPrompts)
        {
            menuprompts = new List<PromptCode>();
            var prmptCdes = this.promptCodes.Where(x => x.Independent == independentPrompts).ToList();

            if (!btnPlus.Selected && !btnMinus.Selected) {
                FireAlteredEvent(null);
                return;
            }

            if (prmptCdes.Count < 1) {
                FireAlteredEvent(null);
                return;
            }

            if (prmptCdes.Count == 1) {
                FireAlteredEvent(prmptCdes.First().Abbreviation, prmptCdes.First().PromptCodeId);
                return;
            }

            selectionMade = false;
            popup = new PopupMenu(context, buttonToPresentFrom);
            for (int i = 0; i < prmptCdes.Count; i++) {
                menuprompts.Add(prmptCdes[i]);
                // The item id is the list index i and the order is i + 1, so a tap maps straight
                // back to menuprompts[i].
                popup.Menu.Add(0, i, i + 1, prmptCdes[i].Label);
            }

            popup.Show();

            popup.MenuItemClick += PopupClick;
            popup.DismissEvent += PopupDismiss;
        }

        /// <summary>
        /// A popup closed without a choice falls back to the first listed prompt. For example, with
        /// prompts [A, B] listed, closing the menu reports A.
        /// </summary>
        private void PopupDismiss(object sender, PopupMenu.DismissEventArgs e)
        {
            if (ChoosePromptCode && !selectionMade && menuprompts.Count > 0) {
                CurrentSelectedPromptCode = menuprompts[0];
                FireAlteredEvent(CurrentSelectedPromptCode.Abbreviation, CurrentSelectedPromptCode.PromptCodeId);
            }
            // Only the dismiss handler is detached here; RemoveHandlers detaches the click handler
            // when the cell is disposed.
            popup.DismissEvent -= PopupDismiss;
        }

        private void PopupClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            CurrentSelectedPromptCode = menuprompts[e.Item.ItemId];
            FireAlteredEvent(CurrentSelectedPromptCode.Abbreviation, CurrentSelectedPromptCode.PromptCodeId);
            // Set after the event so that a dismissal following this click skips the first-prompt
            // fallback.
            selectionMade = true;
        }

        /// <summary>
        /// The click handlers and UpdateState never leave both buttons selected, so one call raises
        /// exactly one event. Plus gives true, minus gives false and neither gives null, each
        /// carrying the same abbreviation and prompt id.
        /// </summary>
        private void FireAlteredEvent(string abbreviation, Guid? promptCode = null)
        {
            if (!btnPlus.Selected && !btnMinus.Selected) {
                StepAltered.Invoke(this, new TAStepScoredEventArgs(null, abbreviation, promptCode));
            }
            if (btnPlus.Selected) {
                StepAltered.Invoke(this, new TAStepScoredEventArgs(true, abbreviation, promptCode));
            }
            if (btnMinus.Selected) {
                StepAltered.Invoke(this, new TAStepScoredEventArgs(false, abbreviation, promptCode));
            }
        }

        public void LayoutSubViews()
        {
            posLabel = CellView.FindViewById<TextView>(Resource.Id.cell_stepposition);
            label = CellView.FindViewById<TextView>(Resource.Id.cell_stepname);
            descriptionLabel = CellView.FindViewById<TextView>(Resource.Id.cell_stepdescription);

            //step labels start at 1 - but positions start at 0
            Position += 1;
            descriptionLabel.Text = Description;
            label.Text = Name;
            posLabel.Text = Position + ":";

            if (Active) {
                btnPlus.Visibility = ViewStates.Visible;
                btnMinus.Visibility = ViewStates.Visible;
            }
            else {
                // Gone rather than Invisible, so inactive rows take no space for the buttons.
                btnPlus.Visibility = ViewStates.Gone;
                btnMinus.Visibility = ViewStates.Gone;
            }

            if (!Active) {
                label.SetTextColor(Color.LightGray);
            }
        }

        private void AddHandlers()
        {
            btnPlus.Click += PlusBtnClick;
            btnMinus.Click += MinusBtnClick;
        }

        private void RemoveHandlers()
        {
            // Each field is checked because Dispose can run before a popup was ever created.
            if (btnPlus != null) {
                btnPlus.Click -= PlusBtnClick;
            }
            if (btnMinus != null) {
                btnMinus.Click -= MinusBtnClick;
            }
            if (popup != null) {
                popup.MenuItemClick -= PopupClick;
            }
            if (popup != null) {
                popup.DismissEvent -= PopupDismiss;
            }
        }
    }
}
