/*
 * Picks which session time a template field shows. Values start at 1, with None as 3 and Date as
 * 4. StartTime and EndTime are other names for Start and End; the later options follow from 5.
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

        Date = 4,

        // Start is the "Start time of the session", End the "End time of the session".
        StartTime = Start,

        EndTime = End,

        DateTime = 5,

        CurrentTime_StartTime = 6,

        CurrentTime_EndTime = 7,

        CurrentTime_DateOnly = 8
    }
}
