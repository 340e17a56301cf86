/*
 * SoapNoteLocation decides once, in the constructor, whether location capture is allowed, based on
 * the draft, create-state and coordinate flags.
 */
namespace QuadeVio.Catalyst.ValueObjects
{
    public class SoapNoteLocation
    {
        public SoapNoteLocation(bool isDraft, bool validCoordinates, bool isCreateState)
        {
            IsDraft = isDraft;
            ValidCoordinates = validCoordinates;
            IsCreateState = isCreateState;

            CheckLocationCaptureState();
        }

        public bool IsDraft { get; private set; }
        public bool IsCreateState { get; private set; }
        public bool ValidCoordinates { get; private set; }
        public bool CanCaptureLocation { get; private set; }

        private void CheckLocationCaptureState()
        {
            // A draft allows capture only while its coordinates are not valid. A non-draft in
            // create state always allows capture and ignores ValidCoordinates. Every other
            // combination disallows it.
            if (IsCreateState || IsDraft)
            {
                if (IsDraft)
                {
                    CanCaptureLocation = !ValidCoordinates;
                }
                else
                {
                    CanCaptureLocation = true;
                }
            }
            else
            {
                CanCaptureLocation = false;
            }
        }
    }
}
