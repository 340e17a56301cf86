/*
 * Holds a whole assessment view model rather than ids, flagged not to be sent; it has no
 * validation, so a null model is accepted.
 */
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveInprocessAssessment : BaseCommand, ICommand
    {
        public PreferenceViewModel Assessment { get; private set; }

        public SaveInprocessAssessment(PreferenceViewModel assessment)
        {
            SendToServer = false;
            Assessment = assessment;
        }

        public void Validate()
        {
        }
    }
}
