/*
 * Manages target notes in two stores: SQL through AppSingleton.Repository for Create, Update and
 * the Guid-based Delete, and Realm for GetById, RealmCount, Save and the object-based Delete. Both
 * Delete overloads remove a record outright, while Update can also set the IsDeleted column. Realm
 * access uses a configuration taken from CatalystDB in the constructor. Every method catches and
 * logs its own exceptions, returning null, zero or nothing on failure.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TargetNoteRepository
    {
        /// <summary>
        /// Used by all of the Realm methods below; read once when the repository is built.
        /// </summary>
        RealmConfiguration config;

        public TargetNoteRepository()
        {
            config = CatalystDB.Instance.Config;
        }
        public void Delete(Guid targetNoteId)
        {
            try
            {
                var sql = "delete from TargetNote where TargetNoteId = ?";
                // Removes the SQL row itself; a Guid with no matching row deletes nothing.
                AppSingleton.Repository.BatchQuery(sql, targetNoteId);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error delete target note");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.TargetNote note)
        {
            try
            {
                // IsDeleted is written together with the text and timestamps, so the flag in the
                // note passed in replaces the stored one on every update.
                var sql = "UPDATE TargetNote set LocationId = ?, Text = ?,TimeStampUtc = ?, TimeStampOffset = ?, DateLastUpdated = ?, IsDeleted = ?  WHERE TargetNoteId = ?";
                // Seven values bind in placeholder order, with TargetNoteId last for the WHERE
                // clause.
                AppSingleton.Repository.BatchQuery(sql, note.LocationId, note.Text,note.TimeStampUtc, note.TimeStampOffset, note.DateLastUpdated, note.IsDeleted, note.TargetNoteId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target note");
            }
        }	

        public void Create(QuadeVio.Catalyst.Domain.TargetNote note)
        {
            try
            {
                // Ten columns and ten placeholders; for example, the tenth value is SiteId, so the
                // argument order below must follow this list exactly.
                var sql = "INSERT INTO TargetNote(TargetNoteId, TargetId, PortalUserId, LocationId, Text,  TimeStampUtc,TimeStampOffset,  DateLastUpdated, IsDeleted, SiteId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql, note.TargetNoteId, note.TargetId,
                note.PortalUserId, note.LocationId,
                note.Text,note.TimeStampUtc, note.TimeStampOffset, note.DateLastUpdated, note.IsDeleted, note.SiteId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating target note");
            }
        }


        public TargetNote GetById(string id)
        {
            try
            {
                // Unlike the other repositories, the key is taken as a string, so no Guid
                // conversion happens; an unknown key or a caught exception returns null.
                return Realm.GetInstance(config).Find<TargetNote>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving target note");
                return null;
            }
        }


        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // The Realm is disposed when the count has been computed.
                    return db.All<TargetNote>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target note");
                // A failure returns 0, which looks the same as an empty store.
                return 0;
            }
        }

        public void Delete(TargetNote note)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // Remove deletes the object from Realm inside the write transaction; any
                        // exception is logged and not rethrown.
                        db.Remove(note);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing target note");
            }
        }


        public void Save(TargetNote note)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // True makes Add replace a stored note that has the same primary key.
                        db.Add(note, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving note");
            }
        }
    }
}
