/*
 * Holds one item's duration and selected and presented values, either for one session or, when
 * SessionIndex is null, as a total.
 */
using System;

namespace QuadeVio.Catalyst.Models.Algorithms.Assessments
{
    public class DurationResultModel
    {
        public int? SessionIndex { get; set; }
        
        public Guid PreferenceItemId { get; set; }
        
        public String Name { get; set; }

        public double DurationInSeconds { get; set; }

        public float SelectedValue { get; set; }
        
        public float PresentedValue { get; set; }
        
        public string Category { get; set; }

        public float SelectedPercentage
        {
            get
            {
                // Returns 0 rather than infinity or NaN when nothing was presented. Otherwise the
                // result is a fraction, not a percent: 3 selected of 4 presented gives 0.75.
                if (PresentedValue == 0)
                {
                    return 0f;
                }
                return (SelectedValue / PresentedValue);
            }
        }

        public void UpdateCategory()
        {
            // Category does not follow SessionIndex by itself, so call this after changing the
            // index. A SessionIndex of 0 gives "Session 1".
            Category = SessionIndex == null ? "Total" : string.Format("Session {0}",SessionIndex+1);
        }
    }
}
