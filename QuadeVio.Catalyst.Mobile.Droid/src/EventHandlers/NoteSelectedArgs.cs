/*
 * Carries a note's title, body and local time as strings; the constructor takes body before
 * localTime.
 */
namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class NoteSelectedArgs
    {
        public string Title { get; private set; }

        public string LocalTime { get; private set; }

        public string Body { get; private set; }

        public NoteSelectedArgs(string title, string body, string localTime)
        {
            Title = title;
            LocalTime = localTime;
            Body = body;
        }
    }
}
