/*
 * Declares the handler signature for events that pass a sender with AssessmentEventArgs.
 */
using QuadeVio.Catalyst.Mobile.Droid.Model.Assessments;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public delegate void AssessmentEventHandler(object sender, AssessmentEventArgs e);
}
