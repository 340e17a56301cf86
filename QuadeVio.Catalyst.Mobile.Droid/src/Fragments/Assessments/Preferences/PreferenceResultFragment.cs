/*
 * Shows the paired choice results of one recorded preference session in an expandable list. The
 * session id and measurement type come from TeachingService.Instance.PreferenceData, which must be
 * set before the view is created, and the result rows are loaded from the repository by that
 * session id. Results are grouped into numbered session sections, with an extra "Total" section
 * first when the data spans more than one session index. The sections and rows are passed with the
 * duration and weighted flags to PreferenceResultAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Algorithims.Assessments;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.ViewModels;
using QuadeVio.Catalyst.Extensions;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Assessments.Preferences
{
    public class PreferenceResultFragment : ChildComposedFragment
    {
        private MeasurementType measurement;
        private Guid sessionId;
        private TextView titleLabel;
        private ExpandableListView tableList;
        private PreferenceResultAdapter table;
        /// <summary>
        /// Because this field is static, its value is shared by every instance and is overwritten
        /// each time a result view is created.
        /// </summary>
        private static bool showTotals = false;

        public PreferenceResultFragment() { }

        public PreferenceResultFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static PreferenceResultFragment NewInstance()
        {
            var fragment = new PreferenceResultFragment();

            return fragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var data = TeachingService.Instance.PreferenceData;

            this.sessionId = data.SessionId;
            this.measurement = data.Measurement;

            var itemData = AppSingleton.Repository.GetPreferenceResultsBySessionId(this.sessionId);

            // True when the rows carry more than one distinct SessionIndex, for example indices 0
            // and 1.
            showTotals = itemData.GroupBy(g => g.SessionIndex).Count() > 1;

            // The two flags are tested separately, so a measurement can be both duration and
            // weighted at once.
            var isDuration = this.measurement.HasFlag(MeasurementType.Duration);

            var isWeighted = this.measurement.HasFlag(MeasurementType.Weighted);

            var sections = new List<DurationResultSection>();

            var total = PairedChoice.TotalSections(itemData);

            // With several sessions, one extra section named "Total" is added at index 0 and each
            // session section is numbered by its loop index, so a count of 2 from TotalSections
            // becomes "Total", "Session 1", "Session 2".
            if (itemData.GroupBy(g => g.SessionIndex).Count() > 1)
            {
                total++;

                for (int i = 0; i < total; i++)
                {
                    if (i == 0)
                    {
                        var totalSection = new DurationResultSection()
                        {
                            Index = i,
                            Name = "Total",
                            IsTotalSection= true
                        };

                        sections.Add(totalSection);
                    }
                    else
                    {
                        var sessionSection = new DurationResultSection()
                        {
                            Index = i,
                            Name = $"Session {i.ToString()}",
                            IsTotalSection = false
                        };

                        sections.Add(sessionSection);
                    }
                }
            }
            else
            {
                // With a single session index, names are 1-based, so a count of 1 gives a single
                // "Session 1".
                for (int i = 0; i < total; i++)
                {
                    var section = new DurationResultSection()
                    {
                        Index = i,
                        Name = $"Session { (i + 1).ToString() }",
                        IsTotalSection = false
                    };

                    sections.Add(section);
                }
            }

            // Each calculated result is copied field by field into the view model type that the
            // adapter takes.
            var results = PairedChoice.CalculateResults(itemData).Select(x => new DurationResultViewModel()
            {
                Category = x.Category,
                DurationInSeconds = x.DurationInSeconds,
                Name = x.Name,
                PreferenceItemId = x.PreferenceItemId,
                PresentedValue = x.PresentedValue,
                SelectedValue = x.SelectedValue,
                SessionIndex = x.SessionIndex
            }).ToList();

            // The adapter is created and bound through RunOnUiThread, and removing the group
            // indicator hides the list's default expand arrow.
            this.Activity.RunOnUiThread(() =>
            {
                this.table = new PreferenceResultAdapter(this.Activity, results, sections, isDuration, isWeighted, showTotals);
                this.tableList.SetGroupIndicator(null);
                this.tableList.SetAdapter(this.table);
            });
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.results_layout, container, false);

            this.titleLabel = view.FindViewById<TextView>(Resource.Id.name);
            this.tableList = view.FindViewById<ExpandableListView>(Resource.Id.listResults);

            return view;
        }

        public override void OnDestroy()
        {
            // The views and the adapter are passed to NullSafeDispose and cleared before the base
            // teardown runs, and the fragment disposes itself last.
            this.titleLabel.NullSafeDispose();
            this.tableList.NullSafeDispose();
            this.table.NullSafeDispose();

            this.titleLabel = null;
            this.tableList = null;
            this.table = null;

            base.OnDestroy();
            this.Dispose();
        }
    }
}
