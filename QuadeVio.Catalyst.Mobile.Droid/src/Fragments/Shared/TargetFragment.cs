/*
 * Shows the screen for the current teaching target inside two child frames. LoadTarget runs when
 * the view is created and again on each ChangeTargetEvent from TeachingService. It destroys the
 * previous children and reads the shared session state (targets, momentum, session kind). It then
 * either hands off to the multiple-momentum screen, shows a blank placeholder, or loads a common
 * fragment into CommonFrame plus a kind-specific fragment into TargetFrame. The service events are
 * subscribed only between OnResume and OnPause, so a paused fragment ignores target changes and
 * bottom-menu clicks.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets;
using QuadeVio.Catalyst.Mobile.Droid.Utilities;
using QuadeVio.Catalyst.Shared;
using Plugin.CurrentActivity;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Shared
{
	public class TargetFragment : ChildComposedFragment
	{
		/// <summary>
		/// Kind of the last target shown, set to NotSet whenever the blank placeholder is chosen.
		/// </summary>
		private TargetKind previousTarget;
		/// <summary>
		/// Child fragment currently in TargetFrame; RemoveFragments destroys it before LoadTarget
		/// picks a new one.
		/// </summary>
		private Fragment activeTarget;
		private TargetCommonFragment commonFragment;
		private Target target;
		public TargetFragment()
		{
		}

		public TargetFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		public static TargetFragment NewInstance()
		{
			var fragment = new TargetFragment();
			return fragment;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			LoadTarget();
		}

		/// <summary>
		/// Handler for ChangeTargetEvent; rebuilds the children for whatever target the service now
		/// holds.
		/// </summary>
		private void ChangeTargetFragment(object sender, EventArgs e)
		{
			LoadTarget();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.FragmentTarget, container, false);
		}

		private void LoadTarget()
		{
			// The old children go first so the frames never show a previous target's screen, even
			// when the momentum check below returns early and leaves both frames empty.
			RemoveFragments();

			var momentum = TeachingService.Instance.MomentumType;
			var sessionMode = TeachingService.Instance.SessionKind;
			var targets = TeachingService.Instance.Targets;

			// Only the first target decides which screen is shown; an empty list yields null and
			// so the blank placeholder.
			target = targets.FirstOrDefault();
			var momentumToggled = TeachingService.Instance.MomentumToggled;

			if (momentumToggled)
			{
				// By C# precedence this reads as: more than one target, or a single
				// momentum-status target outside a mass trial with Continuous or Repeated
				// momentum. Example: two targets with momentum toggled always go to the
				// multiple-momentum screen, whatever the momentum type.
				if ((targets.Length > 1 || (target != null && target.Status.IsMomentum() && sessionMode != SessionKind.MassTrial) && ((momentum == MomentumType.Continuous || momentum == MomentumType.Repeated))))
				{
					TeachingService.Instance.ShowMultipleMomentum();
					return;
				}
			}
			// Phones get the placeholder for conditional discrimination; tablets fall through to
			// the switch, which has a case for that kind.
			if (target == null || (!DeviceSingleton.Instance.DeviceInfo.IsTablet && target.TargetKind == (int)TargetKind.ConditionalDiscrimination))
			{
				activeTarget = BlankTargetFragment.NewInstance();

				previousTarget = TargetKind.NotSet;

				// if user is not on tablet and the target kind is ConditionalDiscrimination show a message
				if (target != null && target.TargetKind == (int)TargetKind.ConditionalDiscrimination)
				{

					var builder = new Android.App.AlertDialog.Builder(Activity);
					builder.SetMessage("Conditional discrimination is not availble on phones");
					builder.SetTitle("Not Available");
					// The Ok button only dismisses the dialog; the placeholder stays on screen.
					builder.SetPositiveButton("Ok", (send, args) =>
					{
						return;
					});

					builder.Create();
					builder.Show();
				}

				// This path loads no common fragment and does not reset the application timeout.
				TargetFrameFragment();
				return;
			}
			else
			{
				previousTarget = (TargetKind)target.TargetKind;

				LoadCommonFragment();

				if (target != null)
				{
					// Records which target is on screen for error logging before its fragment is
					// built.
					ErrorLoggingDetails.Current.CurrentTarget = target.TargetId;

					switch (target.TargetKind)
					{
						// Accuracy and AccuracyGSA share one screen; any kind without a case falls
						// to the blank placeholder.
						case (int)TargetKind.Accuracy:
						case (int)TargetKind.AccuracyGSA:
							activeTarget = TargetAccuracyFragment.NewInstance();
							break;
						case (int)TargetKind.Anecdotal:
							activeTarget = TargetAnecdotalFragment.NewInstance();
							break;
						case (int)TargetKind.Echoic:
							activeTarget = TargetEchoicFragment.NewInstance();
							break;
						case (int)TargetKind.Duration:
							activeTarget = TargetDurationFragment.NewInstance();
							break;
						case (int)TargetKind.Quantity:
							activeTarget = TargetQuantityFragment.NewInstance();
							break;
						case (int)TargetKind.Toileting:
							activeTarget = TargetToiletingFragment.NewInstance();
							break;
						case (int)TargetKind.TaskAnalysis:
							activeTarget = TargetTaskAnalysisFragment.NewInstance();
							break;
						case (int)TargetKind.Rate:
							activeTarget = TargetRateFragment.NewInstance();
							break;
						case (int)TargetKind.Frequency:
							activeTarget = TargetFrequencyFragment.NewInstance();
							break;
						case (int)TargetKind.Interval:
							activeTarget = TargetIntervalFragment.NewInstance();
							break;
						case (int)TargetKind.GroupedFrequency:
							activeTarget = TargetGroupedFrequencyFragment.NewInstance();
							break;
						case (int)TargetKind.ConditionalDiscrimination:
							activeTarget = TargetConditionalDiscriminationFragment.NewInstance();
							break;
						default:
							activeTarget = BlankTargetFragment.NewInstance();
							break;
					}
				}
			}

			TargetFrameFragment();
			// The timeout is reset only after a real target screen has been loaded.
			MainApplication.Instance.ResetTimeout();
		}

		private void TargetFrameFragment()
		{
			if (activeTarget != null)
			{
				LoadChildFragment(activeTarget, Resource.Id.TargetFrame, "targetframe");
			}
		}

		/// <summary>
		/// Destroys both children and clears the fields, so the null checks on the next call find
		/// nothing left to remove.
		/// </summary>
		private void RemoveFragments()
		{
			if (commonFragment != null)
			{
				DestroyChildFragment(commonFragment);
				commonFragment = null;
			}

			if (activeTarget != null)
			{
				DestroyChildFragment(activeTarget);
				activeTarget = null;
			}
		}

		private void LoadCommonFragment()
		{
			commonFragment = TargetCommonFragment.NewInstance();

			LoadChildFragment(commonFragment, Resource.Id.CommonFrame, "targetcommon");
		}

		public override void OnPause()
		{
			base.OnPause();
			TeachingService.Instance.ChangeTargetEvent -= ChangeTargetFragment;
			TeachingService.Instance.BottomMenuEvent -= BottomMenuButtonClicked;
		}

		public override void OnResume()
		{
			base.OnResume();
			TeachingService.Instance.ChangeTargetEvent += ChangeTargetFragment;
			TeachingService.Instance.BottomMenuEvent += BottomMenuButtonClicked;
		}

		private void BottomMenuButtonClicked(object sender, EventArgs e)
		{
			// When the service holds a pending update row for a target other than the one on
			// screen, that target is undone and the pending row cleared; a row matching the
			// current target is kept.
			if (TeachingService.Instance.TargetUpdateRow != Guid.Empty)
			{
				if (target == null || target.TargetId != TeachingService.Instance.TargetUpdateRow)
				{
					TeachingService.Instance.UndoTarget(TeachingService.Instance.TargetUpdateRow);
					TeachingService.Instance.TargetUpdateRow = Guid.Empty;
				}
			}
		}

		/// <summary>
		/// Drops the child references before the base teardown, then disposes the managed wrapper
		/// of this fragment.
		/// </summary>
		public override void OnDestroy()
		{
			commonFragment = null;
			activeTarget = null;
			base.OnDestroy();
			Dispose();
		}

	}
}
