/*
 * Stores draft text for a target and is flagged not to be sent, with no check on either value.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveAnecdotalTargetDraft : BaseCommand, ICommand
    {
        public Guid TargetId { get; private set; }
        public string Text { get; private set; }

        public SaveAnecdotalTargetDraft(Guid TargetId, string Text)
        {
            // The parameters share the property names, so this. is what directs each assignment to
            // the property.
            this.TargetId = TargetId;
            this.Text = Text;

            ShouldSendToServer = false;
        }

        public void Validate()
        {
        }
    }
}
