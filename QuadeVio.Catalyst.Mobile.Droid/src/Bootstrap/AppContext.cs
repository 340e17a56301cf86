using System;
using System.IO;
using Android.Graphics;

namespace QuadeVio.Catalyst.Mobile.Droid
{
    /// <summary>Values shared by the app's screens.</summary>
    public static class AppContext
    {
        /// <summary>A blank picture (JPEG, base64), the answer a form keeps for a signature left empty.</summary>
        public static string EmpyJpgImage { get; } = BlankJpg();

        static string BlankJpg()
        {
            using (var stream = new MemoryStream())
            {
                Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
