/*
 * Builds every file and folder path the app uses under Platform.ApplicationDirectory, which must
 * be set before any property is read. On iOS most paths go through a "Documents" subfolder.
 * Elsewhere RootDir is empty, and Path.Combine adds no extra segment. Each property is evaluated
 * on every read, so a change to ApplicationDirectory or AppPlatform shows up at once.
 */
using System;
using System.IO;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public class Paths
    {
        /// <summary>
        /// For an ApplicationDirectory of "/app", LocalDatabase is "/app/Documents/compassLocal.db"
        /// on iOS. On any other platform it is "/app/compassLocal.db", because combining with an
        /// empty string adds nothing.
        /// </summary>
        public static string RootDir
        {
            get
            {
                if(Platform.AppPlatform == AppPlatform.iOS)
                {
                    return "Documents";
                }
                else
                {
                    return "";
                }
            }
        }

        public static string LocalDatabase
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "compassLocal.db"); }
        }

        public static string TempLocalDatabase
        {
            // A new Guid is generated on every read, so two reads give two different file names. A
            // caller that needs the same temp file again must keep the value it got first.
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, Guid.NewGuid() + ".db"); }
        }

        public static string TempEventLogDatabase
        {
            // This also uses a fresh Guid on each read, followed by "Event.db", so it can't be
            // read twice to find the same file.
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, Guid.NewGuid() + "Event.db"); }
        }

        public static string EventLogDatabase
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "EventLog.db"); }
        }

        public static string TestEnvironmentFile
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "testenv.dat"); }
        }

        public static string VersionFile
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "version.dat"); }
        }

        public static string CorruptionFile
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir , "currption.txt"); }
        }

        public static string LogFile
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "log.txt"); }
        }

        public static string Documents
        {
            // Unlike the other properties, this ignores RootDir and always points to
            // Library/Caches/Documents under the application directory, on every platform.
            get { return Path.Combine(Platform.ApplicationDirectory, "Library", "Caches", "Documents"); }
        }

        public static string PIRData
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "pir.dat"); }
        }

        public static string VideoFolder
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "videos"); }
        }

        public static string DemoVideo
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "demo.mov"); }
        }

        public static string VideoCacheFolder
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "videoCache"); }
        }

        public static string ErrorFileFolder
        {
            get { return Path.Combine(Platform.ApplicationDirectory, RootDir, "errorFiles"); }
        }

        public static string RootStorage
        {
            // Returns the bare application directory with no RootDir segment, even on iOS.
            get { return Platform.ApplicationDirectory; }
        }
    }
}
