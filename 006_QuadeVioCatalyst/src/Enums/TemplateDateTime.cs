/*
 * Picks which session time a template field shows. Values start at 1, with None as 3 and Date as
 * 4.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum TemplateDateTime
    {
        /// <summary>
        /// Start time of the session
        /// </summary>
        Start =1,

        /// <summary>
        /// End time of the session
        /// </summary>
        End =2,

        None = 3,

        Date = 4
    }
}
