/*
 * Base dialog that adds and removes child fragments through its ChildFragmentManager, each in its
 * own transaction. A null fragment is ignored. Any exception from starting or committing a
 * transaction is swallowed, so a failed add or remove leaves the container unchanged without
 * notice. Add does not replace, so callers remove the old fragment before adding another to the
 * same container.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.Dialogs
{
    using System;
    using Android.Runtime;
    using AndroidX.Fragment.App;

    public abstract class ChildFragmentDialog : DialogFragment
    {
        public ChildFragmentDialog()
        {
        }

        public ChildFragmentDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        protected void LoadChildFragment(Fragment fragment, int id, string tag)
        {
            if (fragment == null)
            {
                return;
            }

            try
            {
                var transaction = this.ChildFragmentManager.BeginTransaction();
                transaction.Add(id, fragment, tag);
                transaction.Commit();
            }
            catch (Exception)
            {
            }
        }

        protected void DestroyFragment(Fragment fragment)
        {
            if (fragment == null)
            {
                return;
            }

            try
            {
                var transaction = this.ChildFragmentManager.BeginTransaction();

                if (transaction != null)
                {
                    transaction.Remove(fragment);
                    transaction.Commit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
