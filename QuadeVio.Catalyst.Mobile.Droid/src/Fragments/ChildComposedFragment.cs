/*
 * Base for fragments that host other fragments: it adds and removes children through its child
 * fragment manager and, as a touch listener, calls ResetTimeout on each touch and consumes the
 * event.
 */
using System;
using Android.Views;
using AndroidX.Fragment.App;
using QuadeVio.Catalyst.Mobile.Droid.Bootstrap;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class ChildComposedFragment : Fragment, View.IOnTouchListener
    {
        public ChildComposedFragment()
        {

        }

        public ChildComposedFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        #region Child Fragments
        /// <summary>
        /// A null fragment is ignored. id must name a container view in this fragment's layout, and
        /// Commit schedules the add rather than running it at once.
        /// </summary>
        public void LoadChildFragment(Fragment fragment, int id, string tag)
        {
            if (fragment == null)
            {
                return;
            }

            var trans = ChildFragmentManager.BeginTransaction();
            trans.Add(id, fragment, tag);
            trans.Commit();
        }

        public virtual bool OnTouch(View v, MotionEvent e)
        {
            MainApplication.Instance.ResetTimeout();
            return true;
        }
        /// <summary>
        /// Mirrors LoadChildFragment for removal.
        /// </summary>
        public void DestroyChildFragment(Fragment fragment)
        {
            if (fragment == null)
            {
                return;
            }

            var trans = ChildFragmentManager.BeginTransaction();
            if (trans != null)
            {
                trans.Remove(fragment);
                trans.Commit();
            }
        }
        #endregion

    }
}
