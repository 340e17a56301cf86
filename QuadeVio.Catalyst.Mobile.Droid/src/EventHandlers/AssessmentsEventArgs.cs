/*
 * Wraps one AssessmentSummary for handlers; the property is read-only after construction.
 */
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class AssessmentsEventArgs
    {
        public AssessmentSummary AssessmentSummary { get; private set; }

        public AssessmentsEventArgs(AssessmentSummary assessmentSummary)
        {
            AssessmentSummary = assessmentSummary;
        }
    }
}
