/*
 * Keeps decoded drawables by resource id behind a lock on the dictionary, so lookups and additions
 * from different threads share one map. Get returns a stored drawable only while its native handle
 * is live. Remove empties the map, optionally recycling the bitmaps and forcing a garbage
 * collection.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;

namespace QuadeVio.Catalyst.Mobile.Droid.Bootstrap
{
    /// <summary>The background drawables already decoded, by resource id, so each screen reuses them.</summary>
    public class BitmapCacheManagement
    {
        readonly Dictionary<int, Drawable> drawables = new Dictionary<int, Drawable>();

        public Drawable Get(int resourceId, int width, int height)
        {
            lock (drawables)
            {
                // Null when nothing is stored or the drawable's handle is zero, so the caller must
                // decode it again.
                return drawables.TryGetValue(resourceId, out var drawable) && drawable.Handle != IntPtr.Zero ? drawable : null;
            }
        }

        public void Add(Drawable drawable, int resourceId)
        {
            if (drawable == null)
            {
                // A null drawable is not stored.
                return;
            }
            lock (drawables)
            {
                // Replaces any drawable already stored for this id.
                drawables[resourceId] = drawable;
            }
        }

        /// <summary>Forgets the drawables (recycling their bitmaps when asked to remove them), then collects if asked.</summary>
        public void Remove(bool collect, bool remove)
        {
            lock (drawables)
            {
                foreach (var drawable in drawables.Values)
                {
                    // Bitmaps are recycled only when remove is true, and only for bitmap
                    // drawables.
                    if (remove && drawable is BitmapDrawable bitmapDrawable)
                    {
                        bitmapDrawable.Bitmap?.Recycle();
                    }
                }
                drawables.Clear();
            }
            if (collect)
            {
                // Runs after the lock is released.
                GC.Collect();
            }
        }
    }
}
