/*
 * Numbers the control types a custom form can contain. The values start at 1, so zero matches no
 * named control. Select, SingleSelect, Multiselect, Numeric and Location are other names for
 * existing controls; the other later controls are numbered from 14.
 */
namespace QuadeVio.Catalyst.Enums
{
    /// <summary>
    /// The numbers are explicit and run from 1 to 21 without gaps, so each control's value doesn't
    /// depend on its position in the list. Adding a control means giving it a new number rather
    /// than inserting it between existing ones; the aliases below reuse an existing number.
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

        // The template selector shows Select with the SelectList template.
        Select = SelectList,

        // SelectList is the "single select field".
        SingleSelect = SelectList,

        // MultipleSelectList is the "multiple select field".
        Multiselect = MultipleSelectList,

        // The template selector shows Numeric with the NumericField template.
        Numeric = NumericField,

        // The LocationMap template sets the latitude and longitude that Location controls save
        // and read back as their answer.
        Location = LocationMap,

        RadioButton = 14,

        RadioButtonList = 15,

        MultiSelectCheckboxList = 16,

        SectionHeader = 17,

        SubCategory = 18,

        DateOfService = 19,

        Provider = 20,

        Supervisor = 21,
    }
}
