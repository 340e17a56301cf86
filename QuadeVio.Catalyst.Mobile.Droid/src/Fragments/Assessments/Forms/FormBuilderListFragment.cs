/*
 * Shows a list of form responses passed in as JSON and, when one is tapped, loads that response's
 * answers on a background thread and hands them back to the host through callbacks. The host
 * creates the fragment with NewInstance and must call SetCallBack before any tap, because the
 * click handler invokes SelectResponse or ClearForm directly. OnViewCreated deserializes the JSON
 * into one list that backs both the adapter and the lookup by clicked position. The click handler
 * is attached in OnResume and removed in OnPause, so taps are only handled while the fragment is
 * resumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using Autofac;

using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Infrastructure.Clients;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Dialogs;
using QuadeVio.Catalyst.Models.Read;

using Newtonsoft.Json;

using Activity = Android.App.Activity;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Forms
{
    public class FormBuilderListFragment : Fragment
    {
        private ListView responseList;
        private TextView titleLabel;
        private List<FormResponseModel> responses;

        /// <summary>
        /// Receives the loaded answers paired with the response time as text in the student's time
        /// zone, plus the response's WasEnteredOnPortal flag.
        /// </summary>
        private Action<Tuple<IList<FormResponseAnswers>, string>, bool> SelectResponse;
        private Action ClearForm;

        public FormBuilderListFragment()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java fragment instance.
        /// </summary>
        public FormBuilderListFragment(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        /// <summary>
        /// The JSON goes into the Arguments bundle rather than a field, so Android keeps it when it
        /// recreates the fragment.
        /// </summary>
        public static FormBuilderListFragment NewInstance(string responsesJson)
        {
            var fragment = new FormBuilderListFragment { Arguments = new Bundle() };
            fragment.Arguments.PutString("responsesJson", responsesJson);
            
            return fragment;
        }

        public void SetCallBack(Action<Tuple<IList<FormResponseAnswers>, string>, bool> selectedResponse, Action clearForm)
        {
            SelectResponse = selectedResponse;
            ClearForm = clearForm;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FormBuilderListFragment, container, false);

            titleLabel = view.FindViewById<TextView>(Resource.Id.formReposonsesTitle);
            responseList = view.FindViewById<ListView>(Resource.Id.formResponseList);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            titleLabel.Text = "Form Responses";

            // The same list instance is given to the adapter, so a clicked row position indexes
            // straight into responses.
            responses = JsonConvert.DeserializeObject<List<FormResponseModel>>(Arguments.GetString("responsesJson"));
            responseList.Adapter = new FormBuilderListAdapter(Activity, responses);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Pairing this subscription with the removal in OnPause stops the handler being
            // attached twice after the fragment pauses and resumes.
            responseList.ItemClick += ResponseList_ItemClick;
        }

        private void ResponseList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            FormResponseModel selectedResponse = responses[e.Position];
            var container = DependencySingleton.Instance.Container;
            var formResponseService = container.Resolve<IFormResponseAnswerClient>();

            var loading = new ActionLoading(Activity);
            loading.RunActionAndShow("Please wait...", "Form response is loading");

            // Activity is read once here so the background work posts to the same activity it
            // started from.
            var activity = Activity;
            Thread thread = new Thread(() =>
            {
                try
                {
                    // Blocking on Result is done on the worker thread, keeping the UI thread free
                    // while the client call runs; each returned item is then copied into a
                    // FormResponseAnswers.
                    var getFormResponseResult = formResponseService.GetAnswersForFormResponse(selectedResponse.FormResponseId).Result;
                    var answers = getFormResponseResult.Select(x =>
                    {
                        return new FormResponseAnswers
                        {
                            FormResponseAnswerId = x.FormResponseAnswerId,
                            FormEntryId = x.FormEntryId,
                            FormResponseId = x.FormResponseId,
                            Answer = x.Answer,
                            ResponseTimeStampUtc = x.ResponseTimeStampUtc
                        };
                    }).ToList();

                    // A response with no timestamp clears the form instead of selecting it.
                    if (selectedResponse.ResponseTimeStampUtc != null)
                    {
                        var date = TeachingService.Instance.Student.ConvertDateTimeToStudentTimezone(selectedResponse.ResponseTimeStampUtc.Value);
                        activity.RunOnUiThread(() => SelectResponse(new Tuple<IList<FormResponseAnswers>, string>(answers, date.ToString()), selectedResponse.WasEnteredOnPortal));
                    }
                    else
                    {
                        activity.RunOnUiThread(() => ClearForm());
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs whether the fetch succeeded or threw, so the loading dialog is
                    // dismissed in both cases; it goes through RunOnUiThread because views may
                    // only be touched on the UI thread.
                    activity.RunOnUiThread(() => loading.Dismiss());
                }
            });

            thread.Start();
        }

        public override void OnPause()
        {
            base.OnPause();

            // Checked because OnDestroy sets the field to null.
            if (responseList != null)
            {
                responseList.ItemClick -= ResponseList_ItemClick;
            }
        }

        public override void OnDestroy()
        {
            // Releases the managed view wrappers; the fields are nulled afterwards so later code
            // cannot reach the disposed objects.
            responseList.NullSafeDispose();
            titleLabel.NullSafeDispose();

            responseList = null;
            titleLabel = null;

            base.OnDestroy();
            Dispose();
        }
    }
}
