/*
 * Holds one named diagnostic value per SQLite row, keyed by an auto-incremented integer.
 */
using SQLite;

namespace QuadeVio.Catalyst.Domain
{
    public class DiagnosticCommand : Entity<DiagnosticCommand>
    {
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public string Name { get; set; }
		public string Value { get; set; }

		[Indexed]
		public bool IsDeleted { get; set; }
    }
}
