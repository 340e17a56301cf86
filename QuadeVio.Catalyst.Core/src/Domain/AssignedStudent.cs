using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class AssignedStudent : Entity<AssignedStudent>
    {
        [PrimaryKey]
        public string StudentUserPair { get; set; }
        [Indexed]
        public Guid StudentCaseId { get; set; }
        [Indexed]
        public Guid PortalUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StudentCode { get; set; }

        public bool Selected { get; set; }

        public Guid? BatchKey { get; set; }

        /// <summary>
        /// Gets the pretty name.
        /// </summary>
        /// <value>
        /// The pretty name.
        /// </value>
        [Ignore]
        public virtual string PrettyName
        {
            get
            {
                return StudentNameOrCode(false);
            }
        }

        /// <summary>
        /// Returns the student code, or last and first name, as string
        /// </summary>
        /// <value>
        /// The name or code.
        /// </value>
        public string StudentNameOrCode(bool nameOnly)
        {
            return (!nameOnly && !string.IsNullOrEmpty(StudentCode)) ? StudentCode : LastName + ", " + FirstName;
        }
    }
}
