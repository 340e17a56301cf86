/*
 * Realm-stored condition entry keyed by its Guid string, carrying a name, abbreviation,
 * definition, sort position and last-update time.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Condition : RealmObject
    {
        public Condition(Guid conditionId, string name, string abbreviation, string definition, int sortOrder,
            DateTimeOffset dateLastUpdate)
        {
            ConditionId = conditionId.ToString();
            Name = name;
            Abbreviation = abbreviation;
            Definition = definition;
            SortOrder = sortOrder;
            // IsDeleted is not a constructor argument, so it stays false here.
            DateLastUpdated = dateLastUpdate;
        }

        public Condition() { }

        [PrimaryKey]
        public string ConditionId { get; set; }

        public string Name { get; set; }

        public string Abbreviation { get; set; }

        public string Definition { get; set; }

        public int SortOrder { get; set; }

        public DateTimeOffset DateLastUpdated { get; set; }

        /// <summary>
        /// The index speeds up queries that filter on this flag.
        /// </summary>
        [Indexed]
        public bool IsDeleted { get; set; }
    }
}
