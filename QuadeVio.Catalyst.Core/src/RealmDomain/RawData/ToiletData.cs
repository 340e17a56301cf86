/*
 * Defines a Realm-persisted record linking a Target, therapist User and PromptCode to an
 * abbreviation, session kind, five boolean flags and a time offset.
 */
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class ToiletData : RealmObject
    {
        public ToiletData()
        {
        }

        /// <summary>
        /// Realm throws on adding a duplicate key unless the add is an update.
        /// </summary>
        [PrimaryKey]
        public string TargetDataId { get; set; }

        public Target Target { get; set; }
        public User Therapist { get; set; }
        public PromptCode PromptCode { get; set; }

        public string Abbreviation { get; set; }
        public int SessionKind { get; set; }
        public bool BmOn { get; set; }
        public bool BmOff { get; set; }
        public bool UriOn { get; set; }
        public bool UriOff { get; set; }
        public bool NoVoid { get; set; }
        public double TimeStampOffset { get; set; }
    }
}
