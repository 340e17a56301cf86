/*
 * Numbers the control types a custom form can contain. The values start at 1, so zero matches no
 * named control.
 */
namespace QuadeVio.Catalyst.Enums
{
    /// <summary>
    /// The numbers are explicit and run from 1 to 13 without gaps, so each control's value doesn't
    /// depend on its position in the list. Adding a control means giving it a new number rather
    /// than inserting it between existing ones.
    /// </summary>
    public enum CustomControl
    {
        /// <summary>
        /// input text field
        /// </summary>
        InputField = 1,

        /// <summary>
        /// single select field
        /// </summary>
        SelectList = 2,

        /// <summary>
        /// multiple select field
        /// </summary>
        MultipleSelectList = 3,

        /// <summary>
        /// signature field
        /// </summary>
        Signature = 4,

        /// <summary>
        /// multiple line text field
        /// </summary>
        TextField = 5,

        /// <summary>
        /// location map
        /// </summary>
        LocationMap = 6,

        /// <summary>
        /// date calendar 
        /// </summary>
        Date = 7,

        /// <summary>
        /// time selector
        /// </summary>
        Time = 8,

        /// <summary>
        /// slider
        /// </summary>
        Slider = 9,

        /// <summary>
        /// numeric text field
        /// </summary>
        NumericField = 10,

        /// <summary>
        /// dual numeric text field
        /// </summary>
        Duration = 11,

        /// <summary>
        /// a generic UI Label
        /// </summary>
        Label = 12,

        Header = 13,
    }
}
