/*
 * Runs a conditional discrimination teaching session for one target. On view creation it resumes a
 * temporarily stored record or starts a new one, collects the target's sub-targets and prompt
 * codes, and builds a trial set whose first untested trial appears in a child
 * TargetConditionalFragment. Picking a stimulus reveals the score button. Scoring appends a
 * response to the trial set's results and logs an in-progress command, then either moves on to the
 * next trial or repeats the active trial with a stronger prompt. When no trial remains, or the
 * save button is pressed, the collected responses go to TeachingService and temporary storage is
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
	public class TargetConditionalDiscriminationFragment : BaseTargetFragment
	{
		//ui
		private Button saveBtn;
		private Button scoreTrialButton;
		private Button chooserButton;
		private TextView trialCountLabel;
		/// <summary>
		/// Built with a deferred Where, so the repository query runs again each time this is
		/// enumerated, and results keep the repository's order rather than SubTargetsArray's.
		/// </summary>
		private IEnumerable<Target> SubTargets;
		private ConditionalDiscriminationTrialSet TrialSet;
		private IList<PromptCode> PromptCodes;
		/// <summary>
		/// Null means BuildPromptDropdown picks a default for the next trial; otherwise the value
		/// is kept while a trial is repeated, so ScoreTrial can step it forward.
		/// </summary>
		private PromptCode SelectedPromptCode;
		private Button hamburgerBtn;
		private Guid TrialId;
		private SelectionListDialog selectListDialog;
		private TargetConditionalFragment TrialFragment;
		/// <summary>
		/// Rebuilt by BuildPromptDropdown for every shown trial and read by ChooserClick when it
		/// opens the picker.
		/// </summary>
		private IList<SelectListItem<System.Guid>> selectList;
		private TextView helpLabel;

		private Student student;
		private User user;

		public TargetConditionalDiscriminationFragment()
		{
			
		}

		public TargetConditionalDiscriminationFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
			
		}

		public static TargetConditionalDiscriminationFragment NewInstance()
		{
			TargetConditionalDiscriminationFragment fragment = new TargetConditionalDiscriminationFragment();
			
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// saveBtn is already assigned because OnCreateView runs before OnViewCreated.
			saveBtn.Text = "Abort and Save";

			RecordConditionalDiscriminationData recordData;
			// Storage is keyed by target id; if a record exists, it is resumed instead of creating
			// a new one.
			var data = AppSingleton.Repository.GetTemporaryStorage(target.TargetId);
			student = TeachingService.Instance.Student;
			user = TeachingService.Instance.User;
			if (data != null)
			{
				recordData = data.RetrieveData<RecordConditionalDiscriminationData>();
			}
			else
			{
				var kind = TeachingService.Instance.SessionMode;
				if (target.Status == 8 || target.Status == 5)
				{
					kind = SessionKind.StaffBaseline;
				}
					

				// A fresh record uses the current user as therapist, the student's time zone
				// offset, the Teaching session kind and no location.
				recordData = new RecordConditionalDiscriminationData(target.TargetId,
					user.PortalUserId,
					student.TimeZoneOffset,
					SessionKind.Teaching, 
					null);
			}

			SubTargets = AppSingleton.Repository.GetTargetsByStudent(student.StudentCaseId).Where(x => target.SubTargetsArray.Contains(x.TargetId));

			// Codes are kept in the order of target.PromptCodeArray, and ids with no match are
			// skipped; ScoreTrial relies on this order to step from one prompt to the next.
			PromptCodes = new List<PromptCode>();
			var promptCodes = AppSingleton.Repository.GetPromptCodes(student);
			foreach (var prompt in target.PromptCodeArray)
			{
				var promptCode = promptCodes.FirstOrDefault(x => x.PromptCodeId == prompt);
				if (promptCode != null)
				{
					PromptCodes.Add(promptCode);
				}
			}

			// The record's header fields become the trial set's results object, which ScoreTrial
			// appends responses to and SaveTrial later reads.
			var cddata = new ConditionalDiscriminationData(recordData.TargetId, recordData.TherapistId, recordData.TimeStampOffset, recordData.SessionKind, recordData.LocationId);
			TrialSet = new ConditionalDiscriminationTrialSet(SubTargets.ToList());
			TrialSet.SetResults(cddata);

			TrialId = Guid.NewGuid();
			// TrialFragment is only null the first time the view is created; a recreated view
			// keeps the existing child.
			if (TrialFragment == null)
			{
				BuildTrialCards();
			}
			helpLabel.Text = "* Catalyst automatically counterbalances stimulus locations.  To maintain the integrity of that counterbalance, place in the order above.";
		}



		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var rootView = inflater.Inflate(Resource.Layout.fragment_conditional_discrimination, container, false);
			trialCountLabel = rootView.FindViewById<TextView>(Resource.Id.trialCountLabel);
			helpLabel = rootView.FindViewById<TextView>(Resource.Id.textView4);
			saveBtn = rootView.FindViewById<Button>(Resource.Id.saveTrialButton);
			scoreTrialButton = rootView.FindViewById<Button>(Resource.Id.scoreTrialButton);
			
			chooserButton = rootView.FindViewById<Button>(Resource.Id.chooserButton);
			// Clearing the transformation method stops Android from upper-casing the button
			// labels, so they show as written.
			saveBtn.TransformationMethod = null;
			scoreTrialButton.TransformationMethod = null;
			chooserButton.TransformationMethod = null;

			hamburgerBtn = rootView.FindViewById<Button>(Resource.Id.hamburgerButton);
			hamburgerBtn.SetBackgroundResource(Resource.Drawable.icn_hamburger_teaching);
			base.Initialize(rootView);
			return rootView;
		}

		private void BuildTrialCards()
		{
			// Marks the active trial as a probe before the first untested trial is fetched and
			// shown.
			TrialSet.ActiveTrialIsProbe = true;
			SetActiveTrial(TrialSet.GetFirstUntestedTrial());
		}

		/// <summary>
		/// The score button stays hidden after each trial is shown and appears only once the child
		/// reports a chosen stimulus.
		/// </summary>
		private void TrialFragment_OnSelected(object sender, StimulusSelectedEventArgs e)
		{
			scoreTrialButton.Visibility = ViewStates.Visible;
		}

		private void SetActiveTrial(ConditionalDiscriminationTrial trial)
		{
			// A null trial means the set has nothing left to present, so the session is saved and
			// ended.
			if (trial == null)
			{
				SaveTrial();
				return;
			}
			
			
			// The child is created and attached once; every later trial refreshes that same child
			// in place.
			if (TrialFragment == null)
			{
				TrialFragment = TargetConditionalFragment.NewInstance();
				TrialFragment.SetTrial(trial);
				LoadChildFragment(TrialFragment, Resource.Id.targetConditionalFrame, "targetConditionFrame");
			}
			else
			{
				TrialFragment.Update(trial);
			}
			BuildPromptDropdown(trial);
			BuildScoreTrialButton();
			
			// The label counts within probes or regular trials; for example, a probe with
			// ActiveTrialIndex 0 and three probes reads "Probe: 1/3".
			var trialKind = "Trial";
			var number = TrialSet.Trials.Count;
			if (trial.IsProbe)
			{
				trialKind = "Probe";
				number = TrialSet.Probes.Count;
			}

			trialCountLabel.Text = $"{trialKind}: {TrialSet.ActiveTrialIndex+1}/{number}";   

		}

		private void BuildScoreTrialButton()
		{
			scoreTrialButton.Text = "Score Trial";
			scoreTrialButton.Visibility = ViewStates.Gone;
		}

		private void BuildPromptDropdown(ConditionalDiscriminationTrial trial)
		{
			// Without prompt codes no response can be scored, so the error is shown and the
			// chooser is hidden.
			if (PromptCodes.Count == 0)
			{
				ShowErrorMessage();
				return;
			}

			// The default is the prompt code of an earlier probe response whose sample and
			// selected targets both equal this trial's sample target; without such a response, it
			// is the first code.
			if (SelectedPromptCode == null)
			{
				var probeResult = TrialSet.Results.TrialResponses.FirstOrDefault(x => x.IsProbe &&
				                                                                      trial.SampleStimulus.StimulusItem.TargetId == x.SampleStimulusTargetId &&
				                                                                      trial.SampleStimulus.StimulusItem.TargetId == x.SelectedStimulusTargetId);
				SelectedPromptCode = probeResult != null ? PromptCodes.First(x => x.PromptCodeId == probeResult.PromptCodeId) : PromptCodes[0];
			}

			chooserButton.Text = SelectedPromptCode.Label;
			

			selectList = PromptCodes.Select(x => new SelectListItem<System.Guid>(x.PromptCodeId, x.Label)).ToList();			
		}

		private void ListSelection(object sender, SelectionListArgs e)
		{
			// If the dialog returns nothing selected, the previous prompt code stays in place.
			var selectedItem = e.List.FirstOrDefault(x => x.Selected);
			if (selectedItem != null)
			{
				SelectedPromptCode = PromptCodes.First(x => x.PromptCodeId == selectedItem.Key);
			}
			chooserButton.Text = SelectedPromptCode.Label;
		}

		
		private void SaveTrial()
		{
			if (PromptCodes.Count == 0)
			{
				ShowErrorMessage();
				return;
			}

			var data = TrialSet.Results;
			// The command copies the results header but takes the therapist from the current user,
			// and each StimulusRecord becomes a RecordConditionalDiscriminationStimulus in
			// recorded order.
			var command = new RecordConditionalDiscriminationData(data.TargetId, user.PortalUserId, data.TimeStampOffset, data.SessionKind, data.LocationId);
			var cddata = data.TrialResponses.Select(x => new RecordConditionalDiscriminationStimulus(x.SampleStimulusTargetId, x.SampleStimulusPosition, x.SelectedStimulusTargetId, x.SelectedStimulusPosition, x.IsProbe, x.PromptCodeId)).ToList();
			command.AddTrialResponses(cddata);
			TeachingService.Instance.ScoreTarget(command, true);
			// Deleting the stored record stops OnViewCreated from resuming this finished session
			// next time.
			var storage = AppSingleton.Repository.GetTemporaryStorage(TrialSet.Results.TargetId);
			if(storage != null)
			{
				AppSingleton.Repository.DeleteStorage(storage);
			}
		}

		private void StudentNotebookStrategy_BottomMenuButtonPressed(object sender, EventArgs e)
		{
			// Sub-targets are fetched again and the child shows the first untested trial; the
			// trial set itself keeps the sub-targets it was built with.
			SubTargets = AppSingleton.Repository.GetTargetsByStudent(student.StudentCaseId).Where(x => target.SubTargetsArray.Contains(x.TargetId));
			if (TrialFragment != null)
			{
				TrialFragment.Update(TrialSet.GetFirstUntestedTrial());
			}
			
		}

		private void HamburgerClick(object sender, EventArgs e)
		{
			var menu = TargetMenuDialog.NewInstance();
			((TeachingActivity)Activity).LoadFragment(menu, false, 0, true, "targetMenu");
		}

		public override void OnResume()
		{
			base.OnResume();
			saveBtn.Click += SaveTrialClick;
			hamburgerBtn.Click += HamburgerClick;
			scoreTrialButton.Click += ScoreTrial;
			// TeachingService is a shared instance, so this subscription must be removed in
			// OnPause or the service keeps calling a paused fragment.
			TeachingService.Instance.BottomMenuEvent += StudentNotebookStrategy_BottomMenuButtonPressed;
			

			chooserButton.Click += ChooserClick;
			// OnViewCreated runs before OnResume, so the child normally exists by now and its
			// selection event is wired here.
			if (TrialFragment != null)
			{
				TrialFragment.OnSelected += TrialFragment_OnSelected;
			}
		}

		public override void OnPause()
		{
			base.OnPause();
			

			// Only the most recently opened picker is unsubscribed, because each click replaces
			// selectListDialog.
			if (selectListDialog != null)
			{
				selectListDialog.Selected -= ListSelection;
			}
			if (hamburgerBtn != null) hamburgerBtn.Click -= HamburgerClick;
			if (saveBtn != null)
			{
				saveBtn.Click -= SaveTrialClick;
			}

			TeachingService.Instance.BottomMenuEvent -= StudentNotebookStrategy_BottomMenuButtonPressed;
			if (chooserButton != null)
			{
				chooserButton.Click -= ChooserClick;
			}
			if (TrialFragment != null)
			{
				TrialFragment.OnSelected -= TrialFragment_OnSelected;
			}
			
		}

		private void ChooserClick(object sender, EventArgs e)
		{
			// A new picker is built from the current trial's selectList on every click.
			selectListDialog = SelectionListDialog.NewInstance(selectList, false);
			selectListDialog.Selected += ListSelection;
			((TeachingActivity)Activity).LoadFragment(selectListDialog, false, 0, true, "selectList");
		}

		private void SaveTrialClick(object sender, EventArgs e)
		{
			SaveTrial();
		}

		private void ShowErrorMessage()
		{
			var alert = new AlertDialog.Builder(Context);
			alert.SetMessage("A prompt schedule must be attached to use conditional discrimination");
			alert.SetTitle("Error");
			alert.SetPositiveButton("Ok", delegate { return; });
			alert.Create();
			alert.Show();
			// Hiding the chooser leaves no way to pick a prompt while the codes are missing.
			chooserButton.Visibility = ViewStates.Gone;
		}

		private void ScoreTrial(object sender, EventArgs e)
		{
			if (PromptCodes.Count == 0)
			{
				ShowErrorMessage();
				return;
			}

			// Scoring does nothing until the child reports a selected stimulus.
			if (TrialFragment.SelectedStimulus != null)
			{
				var selected = TrialFragment.SelectedStimulus;
				var selectedPosition = TrialFragment.SelectedStimulusPosition;
				var sample = TrialFragment.SampleStimulus;
				var samplePosition = TrialFragment.SampleStimulusPosition;
				var isProbe = TrialFragment.TrialItems.IsProbe;
				var command = new RecordConditionalDiscriminationStimulus(sample.StimulusItem.TargetId, samplePosition, selected.StimulusItem.TargetId, selectedPosition, isProbe, SelectedPromptCode.PromptCodeId);
				// The response records the sample and selected target ids with their positions,
				// the probe flag and the current prompt code.
				var result = new StimulusRecord(sample.StimulusItem.TargetId, samplePosition, selected.StimulusItem.TargetId, selectedPosition, isProbe, SelectedPromptCode.PromptCodeId);

				TrialSet.Results.AddTrialResponse(result);

				var cddata = new RecordConditionalDiscriminationData(
					TrialSet.Results.TargetId,
					TrialSet.Results.TherapistId,
					TrialSet.Results.TimeStampOffset,
					TrialSet.Results.SessionKind,
					TrialSet.Results.LocationId);

				// Logs a SaveInProgressCD snapshot of the results header for the current user's
				// organization.
				var tempStorage = new SaveInProgressCD(TrialSet.Results.TargetId, cddata);
				CommandLogService.Instance.AddToCommandLog(tempStorage, user.PortalUserId, user.OrganizationId);

				// Equal positions count as a correct choice: the prompt is cleared for a fresh
				// default and the next trial is shown. For example, sample at 2 and selection at
				// 2.
				if (selectedPosition == samplePosition)
				{
					SelectedPromptCode = null;
					SetActiveTrial(TrialSet.GetNextAvailableTrial());
				}
				else
				{
					// The first wrong position and stimulus are recorded as the bias; -1 and
					// Guid.Empty mark them as unset.
					if (TrialSet.BiasIndex == -1)
					{
						TrialSet.BiasIndex = selectedPosition;
					}
					if (TrialSet.BiasStimulus == System.Guid.Empty)
					{
						TrialSet.BiasStimulus = selected.StimulusItem.TargetId;
					}
					var idx = PromptCodes.IndexOf(SelectedPromptCode);
					// The prompt steps one code forward, capped at the last one; with three codes,
					// index 2 stays at 2, then the active trial is shown again.
					SelectedPromptCode = PromptCodes[Math.Min(PromptCodes.Count - 1, idx + 1)];
					SetActiveTrial(TrialSet.GetActiveTrial());
				}
			}
		}

		public override void OnDestroy()
		{
			// Views are disposed and cleared before the base teardown, and the fragment disposes
			// itself last.
			saveBtn.NullSafeDispose();
			hamburgerBtn.NullSafeDispose();
			scoreTrialButton.NullSafeDispose();
			chooserButton.NullSafeDispose();
			helpLabel.NullSafeDispose();
			helpLabel = null;
			saveBtn = null;
			hamburgerBtn = null;
			scoreTrialButton = null;
			chooserButton = null;
			base.OnDestroy();
			Dispose();
		}
	}
}
