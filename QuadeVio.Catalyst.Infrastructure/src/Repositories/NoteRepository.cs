/*
 * Reads and writes therapist notes in Realm and, for the publish and draft paths, records a
 * matching command through CommandLogService tagged with a user id and the current organization.
 * Publish, CreateDraft and UpdateDraft store the note first and add the command afterwards inside
 * the same try, so a failed Realm write skips the command; the Save methods only store. Every
 * public method catches exceptions, logs them and returns null, 0, an empty list or nothing.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;
using System.Collections.Generic;
using QuadeVio.Catalyst.RealmDomain;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class NoteRepository
    {
        /// <summary>
        /// Captured once in the constructor and used to open every Realm instance in this class.
        /// </summary>
        RealmConfiguration config;

        public NoteRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Publish(Guid noteId, Guid studentCaseId, String title, String body, Guid therapistId, String therapistName, DateTime timestamp, Double offset)
        {
            try
            {
                WriteNote(noteId, studentCaseId, title, body, therapistId, therapistName, timestamp, offset);

                // The command gets the timestamp with its Kind set to Unspecified: the ticks are
                // unchanged, so a Utc value of 14:30 is still 14:30, but it no longer carries a
                // Utc or Local marker, while the stored Realm note keeps the timestamp as passed.
                var command = new AddNote(
                        noteId,
                        studentCaseId,
                        title,
                        body,
                        therapistId,
                        therapistName,
                        DateTime.SpecifyKind(timestamp, DateTimeKind.Unspecified),
                        offset);

                // The command is attributed to the therapistId argument; UpdateDraft instead uses
                // the current user's PortalUserId.
                CommandLogService.Instance.AddToCommandLog(command, therapistId, TeachingService.Instance.User.OrganizationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error publishing note");
            }
        }

        public void Save(Guid noteId, Guid studentCaseId, String title, String body, Guid therapistId, String therapistName, DateTime timestamp, Double offset)
        {
            try
            {
                // Stores the note only; no AddNote command is logged, unlike Publish.
                WriteNote(noteId, studentCaseId, title, body, therapistId, therapistName, timestamp, offset);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving note");
            }
        }

        /// <summary>
        /// Writes the note to Realm; a failed write reaches the caller, so Publish queues no
        /// AddNote command for a note that was not stored.
        /// </summary>
        private void WriteNote(Guid noteId, Guid studentCaseId, String title, String body, Guid therapistId, String therapistName, DateTime timestamp, Double offset)
        {
            QuadeVio.Catalyst.RealmDomain.Note note;
            using (var realm = Realm.GetInstance(config))
            {
                // The note is built outside the transaction, and Add with update true replaces any
                // stored note that has the same primary key rather than throwing.
                note = new QuadeVio.Catalyst.RealmDomain.Note(noteId, studentCaseId, timestamp, offset, title, body, therapistId, therapistName, false);
                realm.Write(() =>
                {
                    realm.Add(note, true);
                });
            }
        }

        public void CreateDraft(Guid noteId, Guid studentCaseId, String title, String body, Guid therapistId, String therapistName, Double offset)
        {
            try
            {
                QuadeVio.Catalyst.RealmDomain.Note note;
                using (var realm = Realm.GetInstance(config))
                {

                    // Drafts take DateTime.UtcNow as their timestamp rather than a caller value,
                    // and SetDraft runs while the note is still unmanaged, so it needs no write
                    // transaction.
                    note = new QuadeVio.Catalyst.RealmDomain.Note(noteId, studentCaseId, DateTime.UtcNow, offset, title, body, therapistId, therapistName, false);
                    note.SetDraft();

                    realm.Write(() =>
                    {
                        realm.Add(note, true);
                    });

                    // AddNoteDraft has no timestamp argument, so the UtcNow value stored in Realm
                    // is not part of the command.
                    var command = new AddNoteDraft(
                        noteId,
                        studentCaseId,
                        title,
                        body,
                        therapistId,
                        therapistName,
                        offset);

                    CommandLogService.Instance.AddToCommandLog(command, therapistId, TeachingService.Instance.User.OrganizationId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating draft");
            }
        }

        public void UpdateDraft(Guid noteId, String title, String body, Double offset)
        {
            try
            {
                QuadeVio.Catalyst.RealmDomain.Note note;
                using (var realm = Realm.GetInstance(config))
                {
                    note = realm.Find<QuadeVio.Catalyst.RealmDomain.Note>(noteId.ToString());
                    // When no note has this id nothing is written, yet the UpdateNoteDraft command
                    // below is still logged.
                    if (note != null)
                    {
                        realm.Write(() =>
                        {
                            // A managed Realm object may only be changed inside Write, so the
                            // draft update runs within the transaction.
                            note.UpdateDraft(title, body, offset);
                        });
                    }

                    var command = new UpdateNoteDraft(noteId, title, body, offset);

                    // Attributed to the current user's PortalUserId, not to the therapist who
                    // wrote the note.
                    CommandLogService.Instance.AddToCommandLog(command,
                        TeachingService.Instance.User.PortalUserId,
                        TeachingService.Instance.User.OrganizationId);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating draft");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Note note)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(note, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving note");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Note>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Note log count failed");
            }
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Note note)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(note);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing note");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Note GetById(System.Guid id)
        {
            try
            {
                var noteIdStr = id.ToString();
                // Not disposed, so the returned note stays attached to an open Realm; returns null
                // when no note has this id.
                return Realm.GetInstance((config))
                            .Find<QuadeVio.Catalyst.RealmDomain.Note>(noteIdStr);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving note");
            }
            return null;
        }

        public IList<QuadeVio.Catalyst.RealmDomain.Note> GetNotes(Guid studentCaseId)
        {
            try
            {
                string scId = studentCaseId.ToString();
                // Notes of one student case, newest first by TimestampUTC: notes at 09:00 and
                // 10:00 come back as 10:00 then 09:00. StudentCaseId is compared as a string, so
                // the Guid is turned into text first and must match that format.
                var queryResults = Realm.GetInstance(config)
                            .All<QuadeVio.Catalyst.RealmDomain.Note>()
                            .Where(x => x.StudentCaseId == scId)
                            .OrderByDescending(x => x.TimestampUTC);
                // ToList gathers the matches into a List; the notes in it are still live objects
                // of the undisposed Realm instance.
                return queryResults.ToList<QuadeVio.Catalyst.RealmDomain.Note>();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting notes");
            }
            // A failed query gives an empty list rather than null, so callers can iterate without
            // a null check.
            return new List<QuadeVio.Catalyst.RealmDomain.Note>();
        }
    }
}
