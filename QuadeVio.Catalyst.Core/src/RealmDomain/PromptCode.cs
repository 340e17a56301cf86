/*
 * Defines a stored Realm record for a prompt code that belongs to an organization and may belong
 * to a student case, holding its label, abbreviation, sort order, position and a set of flags. The
 * convenience constructor turns each Guid identifier into a string, since the stored keys are
 * strings. Realm builds instances through the parameterless constructor when it reads them back.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(true, false)]
    public class PromptCode : RealmObject
    {

        /// <summary>
        /// A null studentCaseId is stored as an empty string rather than null, because ToString on
        /// an empty Nullable&lt;Guid&gt; returns an empty string. The Student and Organization
        /// links are left unset here.
        /// </summary>
        public PromptCode(Guid promptCodeId, Guid? studentCaseId, Guid orgId, int sortOrder, bool independent, bool isDeleted, string label, string abbreviation, bool dtt, bool toileting, bool taskAnalysis, bool baseline, bool maintenance, int? position)
        {
            PromptCodeId = promptCodeId.ToString();
            StudentCaseId = studentCaseId.ToString();
            OrganizationId = orgId.ToString();
            SortOrder = sortOrder;
            Independent = independent;
            IsDeleted = isDeleted;
            Label = label;
            Abbreviation = abbreviation;
            DTT = dtt;
            Toileting = toileting;
            TaskAnalysis = taskAnalysis;
            Baseline = baseline;
            Maintenance = maintenance;
            Position = position;
        }

        [Preserve]
        public PromptCode()
        {
        }

        [PrimaryKey]
        [Preserve]
        public string PromptCodeId { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        [Preserve]
        public Student Student { get; set; }

        /// <summary>
        /// Indexed along with IsDeleted, so queries that filter by organization and deletion state
        /// can use the indexes.
        /// </summary>
        [Indexed]
        [Preserve]
        public string OrganizationId { get; set; }

        [Preserve]
        public Organization Organization { get; set; }

        [Preserve]
        public int SortOrder { get; set; }

        [Preserve]
        public bool Independent { get; set; }

        [Indexed]
        [Preserve]
        public bool IsDeleted { get; set; }

        [Preserve]
        public string Label { get; set; }

        [Preserve]
        public string Abbreviation { get; set; }

        [Preserve]
        public bool DTT { get; set; }

        [Preserve]
        public bool Toileting { get; set; }

        [Preserve]
        public bool TaskAnalysis { get; set; }

        [Preserve]
        public bool Baseline { get; set; }

        [Preserve]
        public bool Maintenance { get; set; }

        [Preserve]
        public int? Position { get; set; }
    }
}
