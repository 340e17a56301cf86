/*
 * Converts one form input view into the string stored for it, choosing by the view's runtime type
 * in order: text views give their text, a seek bar its progress, a spinner its selected item, and
 * a signature pad a saved draft, a blank-image placeholder, an empty string or a Base64 PNG. Any
 * other view gives an empty string.
 */
using Android.Graphics;
using Android.Widget;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Object = Java.Lang.Object;
using System;
using System.IO;
using Xamarin.Controls;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Form
{
    public static class ViewExtension
    {
        public static string GetValue(this View view, IList<int> requiredFields, Dictionary<int, string> draftSignatures)
        {
            if (view is EditText)
            {
                return ((TextView)view).Text;
            }

            if (view is TextView)
            {
                return ((TextView)view).Text;
            }

            if (view is SignaturePadView)
            {
                // The pad's Tag must hold its boxed int field id, which keys both the
                // required-field list and the draft map.
                var fieldId = (int)view.Tag;


                var isRequiredField = requiredFields
                    .Contains(fieldId);

                // A blank pad with a saved draft returns that draft, so an untouched pad keeps its
                // earlier signature; a drawn pad ignores the draft.
                if (draftSignatures.ContainsKey(fieldId))
                {
                    var draftSignature = draftSignatures[fieldId];

                    if (((SignaturePadView)view).IsBlank)
                    {
                        return draftSignature;
                    }
                }

                // With no draft, a blank optional pad yields the placeholder image and a blank
                // required pad yields an empty string.
                if (((SignaturePadView)view).IsBlank && !isRequiredField)
                {
                    return AppContext.EmpyJpgImage;
                }

                if (((SignaturePadView)view).IsBlank && isRequiredField)
                {
                    return "";
                }

                //add signature as and image
                Bitmap signatureImage = ((SignaturePadView)view).GetImage(true, true);
                byte[] signatureByteArray = { };

                using (var memoryStream = new MemoryStream())
                {
                    // PNG is lossless, so Android ignores the quality argument of 0 here.
                    signatureImage.Compress(Bitmap.CompressFormat.Png, 0, memoryStream);
                    signatureByteArray = memoryStream.ToArray();
                }

                return Convert.ToBase64String(signatureByteArray);
             }

            if (view is SeekBar)
            {
                var seekBar = (SeekBar)view;
                return Convert.ToInt32(seekBar.Progress).ToString();
            }

            if (view is Button)
            {
                var button = (Button)view;
                return button.Text;
            }

            if (view is Spinner)
            {
                var spinner = (Spinner)view;
                // The result is whatever the selected item's ToString returns.
                return spinner.SelectedItem.ToString();
            }

            return string.Empty;
        }

    }
}
