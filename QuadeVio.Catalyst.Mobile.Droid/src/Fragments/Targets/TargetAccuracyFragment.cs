/*
 * Hosts the accuracy scoring screen for the current target. It builds a TargetAccuracyStrategy
 * from the target, embeds a data panel, and creates up to eight child button fragments, one per
 * prompt code. Each button reads TargetStrategy and ErrorlessIndependent from this fragment, so
 * both are set before the buttons are loaded. The strategy is released in OnDestroy.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies;
using static QuadeVio.Catalyst.Mobile.Droid.Dialogs.UndoDialog;
using QuadeVio.Catalyst.Mobile.Droid.Activities;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;
using QuadeVio.Catalyst.Extensions;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using Android.Graphics.Drawables;
using Android.Graphics;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetAccuracyFragment : BaseTargetFragment
    {
        public TargetAccuracyFragment()
        {
        }

        public TargetAccuracyFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The data panel shows the target's last response and current prompt delay. Both flags
            // are passed as true here, while the anecdotal screen passes false.
            var dataFragment = TargetDataFragment.NewInstance(target.LastResponse, target.CurrentPromptDelay.ToString(), true, true);
            LoadChildFragment(dataFragment, Resource.Id.dataView, "dataframe");

            // Must be assigned before LoadButtons, because each button's OnViewCreated and click
            // handler dereference TargetStrategy.
            TargetStrategy = new TargetAccuracyStrategy(target);
            LoadButtons();
        }

        public bool ErrorlessIndependent { get; set; }

        public TargetAccuracyStrategy TargetStrategy { get; set; }

        public static TargetAccuracyFragment NewInstance()
        {
            var frag = new TargetAccuracyFragment();

            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.target_accuracy_view, container, false);
            Initialize(view);
            
            return view;
        }
        
        private void LoadButtons()
        {
            // Reset to true before any button exists; only the button whose prompt code matches
            // the independent code sets it back to false.
            this.ErrorlessIndependent = true;
            for (int i = 0; i < TargetStrategy.PromptCodes.Length; i++)
            {
                // Only eight frames are mapped, so with ten prompt codes the loop stops at index 8
                // and the ninth and tenth codes get no button.
                if (i > 7)
                {
                    break;
                }

                string label = TargetStrategy.PromptCodes[i].Label;
                // Phones show the abbreviation instead of the full label.
                if (!DeviceSingleton.Instance.DeviceInfo.IsTablet)
                {
                    label = TargetStrategy.PromptCodes[i].Abbreviation;
                }

                var frag = TargetAccuracyButtonFragment.NewInstance(i, label);
                // Button i goes into frame i+1 with the tag "buttonFrame" plus i+1; for example,
                // index 0 lands in buttonFrame1 tagged buttonFrame1.
                LoadChildFragment(frag, this.GetFrame(i), "buttonFrame" + (i + 1));
            }
        }

        /// <summary>
        /// Maps a zero-based button index to its layout frame id. Indices outside 0–7 return -1,
        /// which LoadButtons never passes because it breaks above 7.
        /// </summary>
        private int GetFrame(int index)
        {
            switch (index)
            {
                case 0:
                    return Resource.Id.buttonFrame1;
                case 1:
                    return Resource.Id.buttonFrame2;
                case 2:
                    return Resource.Id.buttonFrame3;
                case 3:
                    return Resource.Id.buttonFrame4;
                case 4:
                    return Resource.Id.buttonFrame5;
                case 5:
                    return Resource.Id.buttonFrame6;
                case 6:
                    return Resource.Id.buttonFrame7;
                case 7:
                    return Resource.Id.buttonFrame8;
                default:
                    return -1;
            }
        }

        public override void OnDestroy()
        {
            TargetStrategy = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
