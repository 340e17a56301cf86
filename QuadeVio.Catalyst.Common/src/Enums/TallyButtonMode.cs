/*
 * Chooses which tally buttons are shown. Both is the zero value, so an unset mode shows both
 * targets and behaviors. The Rates modes follow as 4 and 5.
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
        None,

        Rates = 4,

        Rates_And_Behaviors = 5
    }
}
