using System;
using System.IO;
using Realms;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.Databases
{
    /// <summary>
    /// The main Realm store (Constants.CATALYST_DB). Setup opens it in the given folder, or in the
    /// app's data folder when none is given, encrypted with the key that DatabaseEncryption stores.
    /// </summary>
    public class CatalystDB
    {
        public const ulong SchemaVersion = 1;

        public static CatalystDB Instance { get; } = new CatalystDB();

        public RealmConfiguration Config { get; protected set; }

        protected virtual string FileName => Constants.CATALYST_DB;

        public void Setup(string encryptionKey, string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            Config = new RealmConfiguration(Path.Combine(folder, FileName))
            {
                SchemaVersion = SchemaVersion,
                EncryptionKey = string.IsNullOrEmpty(encryptionKey) ? null : Convert.FromBase64String(encryptionKey)
            };
        }
    }

    /// <summary>
    /// The Realm store of the event log, the authentication history and the video log
    /// (Constants.CATALYST_EVENT_LOG), kept beside the main store.
    /// </summary>
    public class CatalystEventLog : CatalystDB
    {
        public static new CatalystEventLog Instance { get; } = new CatalystEventLog();

        protected override string FileName => Constants.CATALYST_EVENT_LOG;
    }
}
