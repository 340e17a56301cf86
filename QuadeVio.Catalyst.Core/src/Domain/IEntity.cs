namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    /// Marks the classes that the SQLite session stores and loads.
    /// </summary>
    public interface IEntity
    {
    }
}
