using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Domain.Services
{
    /// <summary>
    /// Reads a SOAP note form entry: which control shows it (from its answer type and the built-in
    /// custom identifiers) and which session time a built-in entry holds.
    /// </summary>
    public class SoapNoteFormatting
    {
        /// <summary>
        /// The session time a built-in entry holds: the date of the note, its start or its end time.
        /// Any other entry holds none.
        /// </summary>
        public TemplateDateTime GetDefaultTime(string customIdentifier)
        {
            switch (customIdentifier)
            {
                case SOAPNoteCustomEntryIdentifiers.DATE:
                    return TemplateDateTime.Date;
                case SOAPNoteCustomEntryIdentifiers.START_TIME:
                    return TemplateDateTime.StartTime;
                case SOAPNoteCustomEntryIdentifiers.END_TIME:
                    return TemplateDateTime.EndTime;
                default:
                    return TemplateDateTime.None;
            }
        }

        /// <summary>
        /// The control for an entry. Built-in entries keep their own control whatever their answer
        /// type; the others go by the answer type's name (as the form builder names them).
        /// </summary>
        public CustomControl GetControlType(string formAnswerName, string customIdentifier)
        {
            switch (customIdentifier)
            {
                case SOAPNoteCustomEntryIdentifiers.DATE:
                    return CustomControl.Date;
                case SOAPNoteCustomEntryIdentifiers.START_TIME:
                case SOAPNoteCustomEntryIdentifiers.END_TIME:
                    return CustomControl.Time;
                case SOAPNoteCustomEntryIdentifiers.SIGNATURE:
                    return CustomControl.Signature;
                case SOAPNoteCustomEntryIdentifiers.LOCATION:
                    return CustomControl.Location;
            }

            switch (formAnswerName)
            {
                case "TextArea":
                case "Notes":
                    return CustomControl.TextField;
                case "Numeric":
                    return CustomControl.Numeric;
                case "StaticList":
                case "DynamicList":
                case "Likert":
                    return CustomControl.SingleSelect;
                case "MultiSelect":
                    return CustomControl.Multiselect;
                case "Date":
                case "DateTime":
                    return CustomControl.Date;
                case "Time":
                    return CustomControl.Time;
                case "Duration":
                    return CustomControl.Duration;
                case "Signature":
                    return CustomControl.Signature;
                case "Slider":
                    return CustomControl.Slider;
                case "Location":
                    return CustomControl.Location;
                case "Label":
                    return CustomControl.Label;
                case "Header":
                    return CustomControl.Header;
                default:
                    return CustomControl.InputField;
            }
        }
    }
}
