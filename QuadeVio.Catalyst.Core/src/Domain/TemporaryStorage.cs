/*
 * Keeps any object as a JSON string in a SQLite row under a Guid key; RetrieveData must be given
 * the stored type, and TimeToLive and TimeStamp are only carried along.
 */
namespace QuadeVio.Catalyst.Domain
{
    using Newtonsoft.Json;
    using SQLite;
    using System;

    public class TemporaryStorage : Entity<TemporaryStorage>
    {
        [PrimaryKeyAttribute]
        public Guid Key { get; set; }
        public string Data { get; set; }
        public int? TimeToLive { get; set; }
        public DateTime TimeStamp { get; set; }

        public void StoreData<T>(T data)
        {
            Data = JsonConvert.SerializeObject(data);
        }

        public T RetrieveData<T>()
        {
            return JsonConvert.DeserializeObject<T>(Data);
        }
    }
}
