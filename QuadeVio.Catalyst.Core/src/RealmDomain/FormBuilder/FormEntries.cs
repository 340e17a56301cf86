using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.FormBuilder
{
    [Preserve(AllMembers = true)]
    public class FormEntries : RealmObject
    {
        /// <summary>
        /// Form Entry Ctor
        /// </summary>
        /// <param name="formEntryId">Form entry id</param>
        /// <param name="type">Form entry type</param>
        /// <param name="text">The text inside the input field</param>
        /// <param name="formAnswerTypeId">The field answer type</param>
        /// <param name="sortOrder">this number determines the arrangement of the form questions 0..1..2..3..</param>
        /// <param name="isRequired">bool </param>
        /// <param name="customEntryIdentifier">this identifier is use to identify the question directly i.e. firstName, lastName, EmployeeId</param>
        /// <param name="formId">Reference to the Form row Id the Entry belongs to</param>
        /// <param name="formAnswerName">Type of answer that this entry will have</param>
        /// <param name="dateLastUpdated">DateTime</param>
        /// <param name="dateDeleted">DateTime</param>
        /// <param name="isDeleted">True if the entry has been deleted</param>
        public FormEntries(Guid formEntryId, int type, string text, Guid formAnswerTypeId, int sortOrder, bool isRequired, string customEntryIdentifier, Guid formId, string formAnswerName, DateTimeOffset dateLastUpdated, DateTimeOffset? dateDeleted, bool isDeleted)
        {
            FormEntryId = formEntryId.ToString();
            Type = type;
            Text = text;
            FormAnswerTypeId = formAnswerTypeId.ToString();
            SortOrder = sortOrder;
            IsRequired = isRequired;
            CustomEntryIdentifier = customEntryIdentifier;
            FormId = formId.ToString();
            FormAnswerName = formAnswerName;
            DateLastUpdated = dateLastUpdated;
            DateDeleted = dateDeleted;
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// WOVEN property. In the original code this whole property will be removed. The get will be automatically generated.
        /// The set will be generated with extra code injected to update Realm
        /// </summary>
        [Preserve]
        [PrimaryKey]
        public string FormEntryId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public int Type { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string Text { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public string FormAnswerTypeId { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public int SortOrder { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public bool IsRequired { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Indexed]
        [Preserve]
        public string CustomEntryIdentifier { get; set; }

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
        public string FormAnswerName { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }

        /// <summary>
        /// WOVEN property
        /// </summary>
        [Preserve]
        public DateTimeOffset? DateDeleted { get; set; }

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
        public FormEntries() { }
    }
}
