/*
 * Adapts a target's task-analysis steps to a list, with a plus and a minus toggle on each row. Row
 * toggle state lives in RowPromptCode objects keyed by list position, together with the last view
 * and buttons bound there, because the Android views are recycled across positions. A click
 * toggles the row, may ask for a prompt code through a popup, then UpdateAlteredSteps writes the
 * result onto the Step, rebuilds CurrentState from every scored step and logs a SaveInprocessTA
 * command. GetView reapplies CurrentState to each row it binds, so saved scores reappear after
 * scrolling or reopening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class TargetTaskAnalysisAdapter : BaseAdapter<Step>
    {
        /// <summary>
        /// Holds the open popup so its handlers can detach themselves.
        /// </summary>
        PopupMenu popup;
        readonly TargetAnalysisViewModel targetAnalysis;
        readonly IList<PromptCode> promptCodes;
        Activity context;
        Student student;
        /// <summary>
        /// Position whose popup is open; set in ShowPicker and read by both popup handlers, so only
        /// one pending popup is tracked at a time.
        /// </summary>
        int selectedPosition;
        /// <summary>
        /// Taken from a freshly inflated label, so a recycled row that had been greyed out can get
        /// its normal colour back.
        /// </summary>
        Android.Content.Res.ColorStateList labelTextColors;

        public override Step this[int position] {
            get { return StepList[position]; }
        }

        public override int Count {
            get { return StepList.Count; }
        }

        public IList<Step> StepList { get; set; }
        /// <summary>
        /// Maps StepId to saved state and holds only steps with a non-null score.
        /// </summary>
        public TAStepsViewModel CurrentState { get; private set; }
        public bool ChoosePromptCode { get; private set; }

        // HOLDS Dictionary of row views by their index.
        Dictionary<int, View> views = new Dictionary<int, View>();

        // HOLDS Dictionary of plus buttons by their index.
        Dictionary<int, Button> plusButtons = new Dictionary<int, Button>();

        // HOLDS Dictionary of minus buttons by their index.
        Dictionary<int, Button> minusButtons = new Dictionary<int, Button>();

        // HOLDS Dictionary of rows by their index.
        Dictionary<int, RowPromptCode> rows = new Dictionary<int, RowPromptCode>();

        public TargetTaskAnalysisAdapter() { }

        public TargetTaskAnalysisAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// A null currentState becomes an empty model, so GetView can look steps up without null
        /// checks. Whether prompt codes are asked for is fixed per student.
        /// </summary>
        public TargetTaskAnalysisAdapter(Activity context, TargetAnalysisViewModel targetAnalysis, TAStepsViewModel currentState, Student student) : base()
        {
            this.context = context;
            this.targetAnalysis = targetAnalysis;
            this.student = student;
            CurrentState = currentState ?? new TAStepsViewModel();
            StepList = targetAnalysis.StepList;
            promptCodes = targetAnalysis.PromptCodes;
            ChoosePromptCode = student.ScoreTaskAnalysisAsPrompt;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var step = StepList[position];

            var view = convertView;
            Button btnPlus;
            Button btnMinus;

            if (view == null) {
                view = context.LayoutInflater.Inflate(Resource.Layout.cell_task_analysis, null);

                views[position] = view;

                btnPlus = view.FindViewById<Button>(Resource.Id.btnPlus);
                btnMinus = view.FindViewById<Button>(Resource.Id.btnMinus);

                // Handlers are attached only to newly inflated buttons; recycled buttons keep
                // theirs, so a tap fires once.
                btnPlus.Click += PlusBtnClick;
                btnMinus.Click += MinusBtnClick;
            }
            else {
                views[position] = view;

                btnPlus = view.FindViewById<Button>(Resource.Id.btnPlus);
                btnMinus = view.FindViewById<Button>(Resource.Id.btnMinus);

                // Recycled buttons still show the previous row's state, so both are reset to off
                // before this row's state is drawn.
                btnPlus.SetBackgroundResource(Resource.Drawable.bt_step_toggle_off_plus_material);

                btnMinus.SetBackgroundResource(Resource.Drawable.bt_step_toggle_off_minus_material);
            }

            // The shared click handlers read the Tag to find which row they belong to.
            btnPlus.Tag = position;
            btnMinus.Tag = position;

            // Row state is created once per position and kept, so toggles survive view recycling.
            if (!rows.ContainsKey(position)) {
                rows.Add(position, new RowPromptCode());
            }
            minusButtons[position] = btnMinus;
            plusButtons[position] = btnPlus;

            var row = rows[position];
            var posLabel = view.FindViewById<TextView>(Resource.Id.cell_stepposition);
            var label = view.FindViewById<TextView>(Resource.Id.cell_stepname);
            var descriptionLabel = view.FindViewById<TextView>(Resource.Id.cell_stepdescription);

            // Position 0 is labelled "1:".
            posLabel.Text = $"{position + 1}:";
            descriptionLabel.Text = step.SD;
            label.Text = step.Name;

            if (convertView == null) {
                labelTextColors = label.TextColors;
            }

            if (!step.Enabled) {
                label.SetTextColor(Color.Gray);
            }
            else if (labelTextColors != null) {
                label.SetTextColor(labelTextColors);
            }

            if (step.Enabled) {
                btnPlus.Visibility = ViewStates.Visible;
                btnMinus.Visibility = ViewStates.Visible;
            }
            else {
                btnPlus.Visibility = ViewStates.Gone;
                btnMinus.Visibility = ViewStates.Gone;
            }

            // The saved state also overwrites the Step and row flags. For example, a saved State
            // of false selects minus and clears plus. Steps with no saved entry keep whatever
            // their row already holds.
            if (CurrentState.Steps.ContainsKey(step.StepId)) {
                var currentStepState = CurrentState.Steps[step.StepId];
                step.CellState = currentStepState.State;
                step.Abbreviation = currentStepState.Abbreviation;
                step.PromptCodeId = currentStepState.PromptCodeId;
                rows[position].PlusSelected = currentStepState.State;
                rows[position].MinusSelected = !currentStepState.State;

                if (currentStepState.PromptCodeId.HasValue) {
                    rows[position].CurrentSelectedPromptCode = promptCodes.FirstOrDefault(x => x.PromptCodeId == currentStepState.PromptCodeId.Value);
                }
            }

            SetButtonStates(row, btnMinus, btnPlus);

            return view;
        }

        void SetButtonStates(RowPromptCode row, Button btnMinus, Button btnPlus)
        {
            var minusDrawable = row.MinusSelected
                ? Resource.Drawable.bt_step_toggle_on_minus_material
                : Resource.Drawable.bt_step_toggle_off_minus_material;

            btnMinus.SetBackgroundResource(minusDrawable);

            var plusDrawable = row.PlusSelected
                ? Resource.Drawable.bt_step_toggle_on_plus_material
                : Resource.Drawable.bt_step_toggle_off_plus_material;

            btnPlus.SetBackgroundResource(plusDrawable);
        }

        void MinusBtnClick(object sender, EventArgs e)
        {
            var button = sender as Button;
            // Tag was set to the position in GetView, so the cast recovers the row index.
            var position = (int)button.Tag;
            var row = rows[position];
            var alternateButton = plusButtons[position];

            if (row == null) {
                return;
            }

            // A second tap on a selected minus turns it off and leaves both off, which is saved as
            // an unscored step.
            row.MinusSelected = !row.MinusSelected;

            if (row.MinusSelected) {
                row.PlusSelected = false;
            }

            SetButtonStates(row, button, alternateButton);

            if (this.ChoosePromptCode) {
                // Minus offers the non-independent prompt codes, plus the independent ones.
                ShowPicker(position, row, false);
            }
            else {
                FireAlteredEvent(position, row);
            }
        }

        void PlusBtnClick(object sender, EventArgs e)
        {
            var button = sender as Button;
            var position = (int)button.Tag;
            var row = rows[position];
            var alternateButton = minusButtons[position];

            if (row == null) {
                return;
            }

            row.PlusSelected = !row.PlusSelected;

            if (row.PlusSelected) {
                row.MinusSelected = false;
            }

            SetButtonStates(row, alternateButton, button);

            if (this.ChoosePromptCode) {
                ShowPicker(position, row, true);
            } else {
                FireAlteredEvent(position, row);
            }
        }

        /// <summary>
        /// Writes the result onto the step, then rebuilds the whole state from every step that has
        /// a CellState instead of patching one entry. For example, steps scored true, null and
        /// false give a state with two entries. The command uses the altered step's TargetId and
        /// the logged-in user's portal and organization ids.
        /// </summary>
        void UpdateAlteredSteps(int position, Guid? promptCode, string abbreviation, bool? scored)
        {
            var step = StepList[position];
            step.CellState = scored;
            step.Abbreviation = abbreviation;
            step.PromptCodeId = promptCode;

            var currentState = new TAStepsViewModel();

            foreach (var stp in StepList) {
                if (stp.CellState != null) {
                    // GetValueOrDefault cannot lose a value here because null states were skipped
                    // just above.
                    currentState.Steps.Add(stp.StepId, new TAStepsViewModel.StepViewModel { State = stp.CellState.GetValueOrDefault(), PromptCodeId = stp.PromptCodeId, Abbreviation = stp.Abbreviation });
                }
            }

            CurrentState = currentState;

            var cmd = new SaveInprocessTA(step.TargetId, currentState);
            
            var loggedInUser = TeachingService.Instance.User;
            CommandLogService.Instance.AddToCommandLog(cmd, loggedInUser.PortalUserId, loggedInUser.OrganizationId);
        }

        /// <summary>
        /// The click handlers never leave both flags set on a row, so this makes one
        /// UpdateAlteredSteps call: true for plus, false for minus, null for neither.
        /// </summary>
        void FireAlteredEvent(int position, RowPromptCode row, string abbreviation = null, Guid? promptCode = null)
        {
            if (!row.PlusSelected && !row.MinusSelected) {
                UpdateAlteredSteps(position, promptCode, abbreviation, null);
            }
            if (row.PlusSelected) {
                UpdateAlteredSteps(position, promptCode, abbreviation, true);
            }
            if (row.MinusSelected) {
                UpdateAlteredSteps(position, promptCode, abbreviation, false);
            }
        }

        private void ShowPicker(int position, RowPromptCode row, bool independentPrompts)
        {
            selectedPosition = position;
            var prompts = promptCodes.Where(x => x.Independent == independentPrompts).ToList();
            // The buttons are found again from the stored view so the popup can be anchored on the
            // tapped one.
            var view = views[position];
            var btnPlus = view.FindViewById<Button>(Resource.Id.btnPlus);
            var btnMinus = view.FindViewById<Button>(Resource.Id.btnMinus);

            // Cleared rows and filters that match no prompts are saved without a prompt. A single
            // match is saved at once, and only two or more matches open a menu.
            if (!row.PlusSelected && !row.MinusSelected) {
                FireAlteredEvent(position, row);
                return;
            }

            if (prompts.Count < 1) {
                FireAlteredEvent(position, row);
                return;
            }

            if (prompts.Count == 1) {
                FireAlteredEvent(position, row, prompts.First().Abbreviation, prompts.First().PromptCodeId);
                return;
            }

            popup = independentPrompts ? new PopupMenu(context, btnPlus) : new PopupMenu(context, btnMinus);
            // The row's list is refilled in menu order, so an item id i maps back to
            // PromptCodes[i].
            rows[position].PromptCodes.Clear();
            for (int i = 0; i < prompts.Count; i++) {
                rows[position].PromptCodes.Add(prompts[i]);
                popup.Menu.Add(0, i, i + 1, prompts[i].Label);
            }

            popup.Show();

            popup.MenuItemClick += PopupClick;
            popup.DismissEvent += PopupDismiss;
        }

        void PopupClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // A choice was made, so the dismissal that follows keeps it.
            popup.DismissEvent -= PopupDismiss;
            var prompts = rows[selectedPosition].PromptCodes;
            var row = rows[selectedPosition];
            var selectedID = e.Item.ItemId;
            // For example, with prompts [X, Y, Z] listed, tapping Y gives ItemId 1 and selects Y.
            var prompt = prompts[selectedID];
            rows[selectedPosition].CurrentSelectedPromptCode = prompt;
            FireAlteredEvent(selectedPosition, row, prompt.Abbreviation, prompt.PromptCodeId);
        }

        void PopupDismiss(object sender, PopupMenu.DismissEventArgs e)
        {
            // Both handlers come off this popup instance, since the next ShowPicker creates a new
            // one.
            popup.DismissEvent -= PopupDismiss;
            popup.MenuItemClick -= PopupClick;
            // Closed without a choice: the step is kept as shown, without a prompt.
            FireAlteredEvent(selectedPosition, rows[selectedPosition]);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                context = null;
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Per-row state that outlives recycled views. PlusSelected and MinusSelected are kept so that
    /// no more than one is true, and PromptCodes lists the prompts last offered in that row's menu.
    /// </summary>
    public class RowPromptCode
    {
        public PromptCode CurrentSelectedPromptCode { get; set; }
        public bool PlusSelected { get; set; }
        public bool MinusSelected { get; set; }
        public List<PromptCode> PromptCodes { get; set; } = new List<PromptCode>();
    }
}
