/*
 * Chooses which tally buttons are shown. Both is the zero value, so an unset mode shows both
 * targets and behaviors.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum TallyButtonMode
    {

        /// <summary>
        /// Show both targets and behaviors
        /// </summary>
        Both,

        /// <summary>
        /// Display targets only
        /// </summary>
        Targets,

        /// <summary>
        /// Display behaviors only
        /// </summary>
        Behaviors,

        /// <summary>
        /// Tally buttons will be disabled
        /// </summary>
        None
    }
}
