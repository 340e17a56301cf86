/*
 * Lists the menu options for the teaching service's current target and hands the chosen option to
 * a fragment-switch callback. The service's TargetMenu is reset to None when the view is created,
 * and it is set to the tapped option before the callback runs. Other code reading TargetMenu
 * therefore sees the choice the next fragment was opened for. SetCallBack must be called before
 * the first tap, because MenuClick invokes the delegate directly.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Shared;
using AndroidX.Fragment.App;
using System;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Targets
{
    public class TargetMenuListFragment : Fragment
    {
        private ListView menuList;
        private TextView titleLabel;
        private TargetMenuAdapter menuAdapter;
        private Domain.Target target;
        private SelectFragmentDelegate ChangeFragment;

        public TargetMenuListFragment()
        {
        }

        public TargetMenuListFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public static TargetMenuListFragment NewInstance()
        {
            var fragment = new TargetMenuListFragment();

            return fragment;
        }

        public void SetCallBack(SelectFragmentDelegate changeFragment)
        {
            ChangeFragment = changeFragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The target is read only once, here. The menu reflects whichever target is current
            // when the view is created.
            TeachingService.Instance.TargetMenu = Catalyst.Shared.MenuOption.None;
            target = TeachingService.Instance.CurrentTarget;
            menuAdapter = new TargetMenuAdapter(Activity, target);
            menuList.Adapter = menuAdapter;
            titleLabel.Text = "Menu Options";
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_target_menulist, container, false);

            menuList = view.FindViewById<ListView>(Resource.Id.menuList);
            titleLabel = view.FindViewById<TextView>(Resource.Id.titleLabel);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Item clicks are only handled between OnResume and OnPause, so a paused menu can't
            // switch fragments.
            menuList.ItemClick += MenuClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (menuList != null)
            {
                menuList.ItemClick -= MenuClick;
            }
        }

        public void MenuClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter's indexer maps the tapped row to its option, and only the option's Menu
            // value is used.
            var menuOption = menuAdapter[e.Position];
            TeachingService.Instance.TargetMenu = menuOption.Menu;
            // The six trailing strings are left empty because this screen passes nothing beyond
            // the chosen option.
            ChangeFragment(menuOption.Menu, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        public override void OnDestroy()
        {
            titleLabel.NullSafeDispose();
            menuAdapter.NullSafeDispose();
            menuList.NullSafeDispose();
            menuList = null;
            titleLabel = null;
            menuAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
