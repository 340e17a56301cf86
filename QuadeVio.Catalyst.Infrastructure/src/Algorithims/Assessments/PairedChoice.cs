/*
 * Builds preference assessment result rows from raw preference-item records. CalculateResults
 * reads the measurement mode from the shared TeachingService.Instance.PreferenceData and maps each
 * record to a row. Unless the total-duration flag is set, it merges rows per item and session. It
 * appends per-item total rows when the records span several sessions, then sorts and calls
 * UpdateCategory on each row. Durations become whole seconds through Math.Round, and a null Value
 * or Duration counts as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Models.Algorithms.Assessments;

namespace QuadeVio.Catalyst.Infrastructure.Algorithims.Assessments
{
    public static class PairedChoice
    {
        /// <summary>
        /// PreferenceData must be set before this is called, because its Measurement chooses both
        /// the merge step and the sort key; empty data returns an empty list.
        /// </summary>
        public static List<DurationResultModel> CalculateResults(IList<PreferenceItemData> data)
        {
            var preferenceAssessmentData = QuadeVio.Catalyst.Infrastructure.Services.TeachingService.Instance.PreferenceData;
            var preferenceAssessmentId = preferenceAssessmentData.SessionId;
            MeasurementType measurement = preferenceAssessmentData.Measurement;
            var isTotalDuration = measurement.HasFlag(MeasurementType.TotalDurationOfStudyActivity);

            var durViewModels = data.Select(x => MapToDurationResults(x)).ToList();

            // Example: item A appears twice in session 0 with Values 1 and 0 and durations 10.4s
            // and 5.6s, and merges to DurationInSeconds 16, SelectedValue 1 and PresentedValue 2.
            if (!isTotalDuration)
            {
                durViewModels = CalculateResultForDuration(durViewModels);
            }


            // Total rows group only by item and carry a null SessionIndex, so with a single
            // session they would repeat the per-session rows.
            var totalSections = data.GroupBy(g => g.SessionIndex).Count();
            if (totalSections > 1)
            {

                durViewModels.AddRange(data.GroupBy(g => g.PreferenceItemId)
                    .Select(x => MapToTotalDurationResult(x)));
            }
            // Totals, whose SessionIndex is null, sort ahead of numbered sessions under the
            // default comparer.
            durViewModels = !isTotalDuration ?
                durViewModels.OrderBy(o => o.SessionIndex).ThenByDescending(o2 => o2.SelectedPercentage).ToList() :
                durViewModels.OrderBy(o => o.SessionIndex).ThenByDescending(o2 => o2.DurationInSeconds).ToList();

            durViewModels.ForEach(x => x.UpdateCategory());

            return durViewModels;
        }

        public static int TotalSections(IList<PreferenceItemData> data)
        {
            return data.GroupBy(g => g.SessionIndex).Count();
        }

        /// <summary>
        /// SelectedValue sums only positive values, and PresentedValue counts how many records were
        /// merged into the row.
        /// </summary>
        private static List<DurationResultModel> CalculateResultForDuration(List<DurationResultModel> results)
        {
            results = results.GroupBy(x => new { Id = x.PreferenceItemId, x.SessionIndex })
            .Select(s => new DurationResultModel()
            {
                Name = s.FirstOrDefault().Name,
                PreferenceItemId = s.FirstOrDefault().PreferenceItemId,
                DurationInSeconds = s.Sum(sum => sum.DurationInSeconds),
                SelectedValue = s.Where(w => w.SelectedValue > 0).Sum(sum => sum.SelectedValue),
                PresentedValue = s.Count(),
                SessionIndex = s.FirstOrDefault().SessionIndex
            }).ToList();
            return results;
        }


        /// <summary>
        /// The group is keyed by item id, so the first record's id and name stand for the whole
        /// group.
        /// </summary>
        static DurationResultModel MapToTotalDurationResult(IGrouping<Guid, PreferenceItemData > x)
        {
            var itemId = x.Select(sel => sel.PreferenceItemId).FirstOrDefault();
            var name = x.Select(sel => sel.ItemName).FirstOrDefault();
             
            return new DurationResultModel
            {
                PreferenceItemId = itemId,
                Name = name,
                SessionIndex = null,
                PresentedValue = x.Count(),
                SelectedValue = x.Sum(y => y.Value ?? 0),
                DurationInSeconds = x.Sum(s => s.Duration.HasValue ? Math.Round(s.Duration.Value.TotalSeconds) : 0),
            };
        }

        static DurationResultModel MapToDurationResults(PreferenceItemData x) => new DurationResultModel
        {
            PreferenceItemId = x.PreferenceItemId,
            Name = x.ItemName,
            SessionIndex = x.SessionIndex,
            SelectedValue = x.Value ?? 0,
            PresentedValue = 1,
            DurationInSeconds = x.Duration.HasValue ? Math.Round(x.Duration.Value.TotalSeconds) : 0
        };
    }
}
