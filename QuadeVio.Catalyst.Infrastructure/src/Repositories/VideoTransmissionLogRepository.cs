/*
 * Reads and writes VideoTransmissionLog records in the Realm database whose configuration is taken
 * from CatalystEventLog.Instance when the repository is built. Each method opens a Realm instance
 * for that configuration and matches records by FileName, by owner ids or by integer Status.
 * Changes are made inside realm.Write transactions. Failures are caught and logged, so queries
 * return null or an empty list and updates do nothing, and callers cannot tell an error from an
 * absent record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class VideoTransmissionLogRepository
    {
        /// <summary>
        /// The configuration reference is copied once in the constructor. If
        /// CatalystEventLog.Instance.Config later points elsewhere, this repository keeps the old
        /// one.
        /// </summary>
        Realms.RealmConfiguration config;
        public VideoTransmissionLogRepository()
        {
            config = CatalystEventLog.Instance.Config;
        }

        public VideoTransmissionLog GetByName(string fileName)
        {
            try
            {
                // SingleOrDefault throws when two records share a FileName. That exception is
                // caught below and null is returned, the same as for no match.
                return Realms.Realm.GetInstance(config).All<VideoTransmissionLog>()
                                                                  .Where(x => x.FileName == fileName)
                                                                  .SingleOrDefault();
            }
            catch (Exception e) { Log.Error(e, "Error updating status"); }
            return null;
        }

        public List<VideoTransmissionLog> GetVideos(Guid organizationId, Guid portalUserId)
        {
            try
            {
                // The ids are stored as strings, so the Guids are converted first. Guid.ToString
                // gives the lowercase hyphenated form, and only ids stored that way match.
                string orgId = organizationId.ToString();
                string userId = portalUserId.ToString();
                return Realms.Realm.GetInstance(config).All<VideoTransmissionLog>()
                                                                  .Where(x => x.OrganizationId == orgId && x.PortalUserId == userId)
                                                                  .ToList();
            }
            catch (Exception e) { Log.Error(e, "Error retrieving video logs"); }
            return new List<VideoTransmissionLog>();
        }

        public List<VideoTransmissionLog> GetLegacyVideos()
        {
            try
            {
                // Records whose nullable Status was never set are treated as legacy entries.
                return Realms.Realm.GetInstance(config).All<VideoTransmissionLog>()
                                                                 .Where(x => x.Status == null)
                                                                 .ToList();
            }
            catch (Exception e) { Log.Error(e, "Error retrieving legacy video logs"); }
            return new List<VideoTransmissionLog>();
        }

        public List<VideoTransmissionLog> GetVideosToSync()
        {
            try
            {
                // Status 1 (queued) and 3 (error) are both selected, so records in error are
                // returned together with queued ones.
                int queued = 1;
                int error = 3;
                return Realms.Realm.GetInstance(config).All<VideoTransmissionLog>()
                                                                 .Where(x => x.Status == queued || x.Status == error)
                                                                 .ToList();
            }
            catch (Exception e) { Log.Error(e, "Error retrieving legacy video logs"); }
            return new List<VideoTransmissionLog>();
        }

        public List<VideoTransmissionLog> GetVideosByStatus(int status)
        {
            try
            {
                return Realms.Realm.GetInstance(config).All<VideoTransmissionLog>()
                                                                 .Where(x => x.Status == status)
                                                                 .ToList();
            }
            catch (Exception e) { Log.Error(e, "Error retrieving legacy video logs"); }
            return new List<VideoTransmissionLog>();
        }

        public void UpdateStatus(string fileName, int status)
        {
            try
            {
                using (Realms.Realm realm = Realms.Realm.GetInstance(config))
                {
                    VideoTransmissionLog log = realm.All<VideoTransmissionLog>()
                                                                  .Where(x => x.FileName == fileName)
                                                                  .SingleOrDefault();
                    if (log != null)
                    {
                        // Realm allows changes to managed objects only inside a write transaction,
                        // so the status change is wrapped here. When no record has this FileName,
                        // the write is skipped.
                        realm.Write(() => {
                            log.UpdateStatus(status);
                        });

                    }
                }
            }
            catch (Exception e) { Log.Error(e, "Error updating status"); }
        }

        public void UpdateError(string fileName, string error)
        {
            try
            {
                using (Realms.Realm realm = Realms.Realm.GetInstance(config))
                {
                    VideoTransmissionLog log = realm.All<VideoTransmissionLog>()
                                                                  .Where(x => x.FileName == fileName)
                                                                  .SingleOrDefault();
                    if (log != null)
                    {
                        realm.Write(() => {
                            log.UpdateError(error);
                        });

                    }
                }
            }
            catch (Exception e) { Log.Error(e, "Error updating error"); }
        }

        public void DeleteAll()
        {
            try
            {
                using (Realms.Realm realm = Realms.Realm.GetInstance(config))
                {
                    // The results are copied into a list first, so removing records does not alter
                    // a live collection while it is being iterated. Each removal runs in its own
                    // transaction, so a failure midway leaves the earlier deletions committed.
                    var logs = realm.All<VideoTransmissionLog>().ToList();
                    foreach (var log in logs)
                    {
                        realm.Write(() =>
                        {
                            realm.Remove(log);
                        });

                    }
                }
            }
            catch (Exception e) { Log.Error(e, "Error removing video log"); }
        }

        public void Delete(string fileName)
        {
            try
            {
                using (Realms.Realm realm = Realms.Realm.GetInstance(config))
                {
                    VideoTransmissionLog log = realm.All<VideoTransmissionLog>()
                                                                  .Where(x => x.FileName == fileName)
                                                                  .SingleOrDefault();
                    if (log != null) {
                        realm.Write(() =>
                        {
                            realm.Remove(log);
                        });
                    }
                }
            }
            catch (Exception e) { Log.Error(e, "Error removing video log"); }
        }

        public void Save(VideoTransmissionLog log)
        {
            try
            {
                using (Realms.Realm realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // With update set to true, Add replaces an existing record with the same
                        // primary key instead of throwing, so Save both inserts and overwrites.
                        realm.Add(log, true); //upsert
                    });
                }
            }
            catch (Exception e) { Log.Error(e, "Error saving video log"); }
        }
    }
}
