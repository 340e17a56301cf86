
/*
 * Inflates layout_trial_card and shows it with no data binding or state of its own; NewInstance
 * only calls the parameterless constructor.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    using Adapters;
    using Android.OS;
    using Android.Text.Method;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Bootstrap;
    using Domain;
    using Extensions;
    using ViewModels;

    /// <summary>
    /// Fragment to display trial card information.
    /// </summary>
    public class TrialCardFragment : BaseFragment
    {
       
        public static TrialCardFragment NewInstance()
        {
            var trialCardFragment = new TrialCardFragment();
            return trialCardFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layout_trial_card, container, false);
        }

        /// <summary>
        /// The base lifecycle teardown runs before the fragment disposes itself.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            Dispose();
        }
    }
}
