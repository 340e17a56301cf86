/*
 * Holds the message key string sent to ask for the form builder to open.
 */
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Shared
{
    public sealed class UIMessages
    {
        public const string OPEN_FORMBUILDER_MESSAGE = "OpenFormBuilder";
    }
}
