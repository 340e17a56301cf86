using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.FormBuilder
{
    [Preserve(AllMembers = true)]
    public class FormEntryParameters : RealmObject
    {
        /// <summary>
        /// Form Param Ctor
        /// </summary>
        /// <param name="id">Primary key to this entry param</param>
        /// <param name="formEntryId">Reference to the Form Entry that this parameter belongs to</param>
        /// <param name="formId">Reference to the Form that this parameter belongs to</param>
        /// <param name="formAnswerTypeId">Form Answer type (answer types can be checkbox, textbox, multi-selection etc....)</param>
        /// <param name="name">name of the parameter found within the form answer type</param>
        /// <param name="value">The value of the parameter found within the form answer type. For example (Name: minimumYear value: 1980)</param>
        /// <param name="dateLastUpdated">DateTime</param>
        /// <param name="isDeleted">True if the entry has been deleted</param>
        public FormEntryParameters(Guid id, Guid formEntryId, Guid formId, Guid formAnswerTypeId, string name, string value, DateTimeOffset dateLastUpdated, bool isDeleted)
        {
            Id = id.ToString();
            FormEntryId = formEntryId.ToString();
            FormId = formId.ToString();
            FormAnswerTypeId = formAnswerTypeId.ToString();
            Name = name;
            Value = value;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// WOVEN property. In the original code this whole property will be removed. The get will be automatically generated.
        /// The set will be generated with extra code injected to update Realm
        /// </summary>
        [Preserve]
        [PrimaryKey]
        public string Id { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormEntryId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public FormEntries FormEntry { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public Forms Form { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormAnswerTypeId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string Name { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string Value { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Indexed]
        [Preserve]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Empty ctor needed by Realm
        /// </summary>
        [Preserve]
        public FormEntryParameters() { }
    }
}
