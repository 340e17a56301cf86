/*
 * Shows a local file in a WebView, with the path passed in through the fragment arguments.
 * NewInstance stores the path, OnCreateView keeps the WebView, and OnViewCreated configures it and
 * loads the file.
 */
#region Using Directives

using System;
using Android.OS;
using Android.Views;
using Android.Webkit;
using QuadeVio.Catalyst.Extensions;

#endregion

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments
{
    public class DocumentWebFragment : BaseFragment
    {
        const string PageNameAnalytics = @"DocumentWebFragment";

        WebView webView;

        public DocumentWebFragment()
        {
        }

        public DocumentWebFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.SupportZoom();
            webView.Settings.UseWideViewPort = true;
            webView.Settings.AllowContentAccess = true;
            webView.Settings.AllowFileAccess = true;
            webView.VerticalScrollBarEnabled = true;
            webView.HorizontalScrollBarEnabled = true;
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = false;

            webView.LoadUrl(FilePath);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_document_web, container, false);

            // The layout's root view is the WebView itself, so this cast fails if that layout's
            // root changes.
            webView = (WebView)view;

            return view;
        }
        private string FilePath => @"file://" + Arguments.GetString("filePath");
        public static DocumentWebFragment NewInstance(string filePath)
        {
            var fragment = new DocumentWebFragment { Arguments = new Bundle() };
            fragment.Arguments.PutString("filePath", filePath);
            return fragment;
        }

        public override void OnDestroy()
        {
            webView.NullSafeDispose();
            webView = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
