/*
 * Builds the data behind a student case's SOAP note list by merging the current user's drafts with
 * saved note responses and their answers. BuildNotes adds drafts first through GetDraftSoapNotes.
 * It then walks the saved responses grouped by template, loading each form's entries and, when
 * asked, the answers, which CanShow marks by date. When newer saved answers exist, answers older
 * than the note's last update are deleted from the repository. Notes whose start time or date
 * answers fall outside the past 30 days are left out, and the combined list comes back newest
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Domain.Interfaces;
using Serilog;
using Microsoft.AppCenter.Analytics;
using QuadeVio.Catalyst.Enums;
using SoapNoteTemplates = QuadeVio.Catalyst.RealmDomain.SoapNoteTemplates;
using User = QuadeVio.Catalyst.Domain.User;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public static class SoapNoteDataViewModel
    {
        /// <summary>
        /// Returns the templates stored for TeachingService.Instance.OrganizationId, keeping only
        /// those that are not archived.
        /// </summary>
        public static List<SoapNoteTemplates> BuildSoapNoteTemplates(IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid organizationId)
        {
            return unitOfWork.SoapNoteTemplateRepository.GetByOrganizationId(TeachingService.Instance.OrganizationId).Where(x => x.IsArchived == false).ToList();
        }

        /// <summary>
        /// Returns the drafts and saved notes for the case, newest ResponseTimestampUTC first. With
        /// loadAnswers false, no answers are read, so no answer-based date filtering applies and no
        /// outdated answers are deleted. An error while building saved notes is logged and tracked.
        /// Whatever was gathered up to that point, drafts included, is still returned.
        /// </summary>
        public static List<SoapNoteListViewModel> BuildNotes(User user, Guid studentCaseId, IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid organizationId, bool loadAnswers = true)
        {
            List<SoapNoteListViewModel> sNotes = new List<SoapNoteListViewModel>();

            var noteResponses = unitOfWork.SoapNoteRepository.GetSoapNoteResponsesForStudent(studentCaseId).ToList();
            
            // some studentcases may have multiple soap note templates. Get all formids for the notes
            var formAndTemplateIds = new List<KeyValuePair<Guid?, Guid?>>();
            // Keeps the first (FormId, template id) pair seen for each template id. A later
            // response with the same template but a different form id adds no pair, so all of that
            // template's responses are built against the first form id.
            noteResponses.ForEach(x =>
            {
                if (!formAndTemplateIds.Any(z => z.Value == x.SoapNoteTemplateId))
                {
                    formAndTemplateIds.Add(new KeyValuePair<Guid?, Guid?>(x.FormId, x.SoapNoteTemplateId));
                }
            });
            formAndTemplateIds = formAndTemplateIds.Distinct().ToList();


            // The organization default template supplies the form and template ids for drafts that
            // have none of their own.
            var defaultSoapNoteTemplate = unitOfWork.SoapNoteTemplateRepository.GetRealmOrganizationTemplate(TeachingService.Instance.OrganizationId);


            // get drafts
            GetDraftSoapNotes(sNotes, unitOfWork, analyticsService, user.PortalUserId, studentCaseId, defaultSoapNoteTemplate, loadAnswers);
            // Drafts are added before this try, so a failure while building saved notes below does
            // not lose them.
            try
            {
                foreach (var pair in formAndTemplateIds)
                {
                    // Form entries are loaded once per pair and shared by every note that uses it,
                    // so CanShow can look up each answer's entry type. A null FormId makes .Value
                    // throw, and the catch below then ends the loop over the remaining notes.
                    var formEntries = unitOfWork.FormEntryRepository.GetFormEntries(pair.Key.Value);
                    foreach (var soapNote in noteResponses.Where(x => x.SoapNoteTemplateId == pair.Value))
                    {
                        // Saved notes always get IsDraft false and no DraftId, which sets them
                        // apart from the entries built in GetDraftSoapNotes.
                        var soapNoteListViewModel = new SoapNoteListViewModel()
                        {
                            SoapNoteResponseId = soapNote.SoapNoteResponseId,
                            ResponseTimestampUTC = soapNote.ResponseTimeStampUtc,
                            IsDraft = false,
                            PortalUserId = soapNote.PortalUserId,
                            DraftId = null,
                            FormId = pair.Key.Value,
                            SoapNoteTemplateId = soapNote.SoapNoteTemplateId,
                            TherapistName = soapNote.TherapistName,
                            FormResponseId = soapNote.FormResponseId,
                            StartTimeUtc = soapNote.StartTimeUtc,
                            EndTimeUtc = soapNote.EndTimeUtc,
                            WasEnteredOnPortal = soapNote.WasEnteredOnPortal
                        };
                        var answersList = new List<SoapNoteAnswerViewModel>();

                        if (loadAnswers)
                        {
                            var list = unitOfWork.FormResponseAnswerRepository.GetFormResponseAnswers(soapNote.FormResponseId).ToList();
                            // Answers stamped at or after the note's DateLastUpdated count as
                            // current. For example, with DateLastUpdated at 10:00, an answer at
                            // 10:05 is current and one at 09:00 is outdated.
                            var currentAnswers = list.Where(x => x.ResponseTimeStampUtc >= soapNote.DateLastUpdated).ToList();
                            var outdatedAnswers = list.Where(x => x.ResponseTimeStampUtc < soapNote.DateLastUpdated).ToList();

                            // When at least one current answer exists, only current answers are
                            // shown and the outdated ones are removed. When none exist, every
                            // answer is shown and nothing is deleted, so a note does not lose all
                            // its answers just because they all predate its update.
                            if (currentAnswers.Count != 0)
                            {
                                answersList = currentAnswers.Select(x => new SoapNoteAnswerViewModel
                                {
                                    FormResponseAnswerId = x.FormResponseAnswerId,
                                    FormEntryId = x.FormEntryId,
                                    Answer = x.Answer,
                                    FormResponseId = x.FormResponseId,
                                    IsValidDateRange = CanShow(x.Answer, formEntries, x.FormEntryId, analyticsService)
                                }).ToList();

                                // Deletion happens while the list is being built, so building the
                                // list changes stored data.
                                RemovePreviousAnswers(outdatedAnswers, unitOfWork.FormResponseAnswerRepository);

                            }
                            else
                            {
                                answersList = list.Select(x => new SoapNoteAnswerViewModel()
                                {
                                    FormResponseAnswerId = x.FormResponseAnswerId,
                                    FormEntryId = x.FormEntryId,
                                    Answer = x.Answer,
                                    FormResponseId = x.FormResponseId,
                                    IsValidDateRange = CanShow(x.Answer, formEntries, x.FormEntryId, analyticsService)
                                }).ToList();
                            }

                            // AddAnswers replaces the model's answer list rather than appending to
                            // it.
                            soapNoteListViewModel.AddAnswers(answersList);
                        }

                        // don't show if date is in the future or beyond one month
                        var invalidDates = answersList.Count(x => x.IsValidDateRange == false);
                        // A note with a start time is kept only if that start time lies within the
                        // past 30 days, and its answer dates are not consulted. A null or default
                        // StartTimeUtc makes this comparison false, and the note is then kept only
                        // when no answer failed CanShow.
                        if (soapNoteListViewModel != null && soapNoteListViewModel.StartTimeUtc > default(DateTime))
                        {
                            if (IsSoapNoteDateTimeValid(soapNoteListViewModel.StartTimeUtc.Value))
                            {
                                sNotes.Add(soapNoteListViewModel);
                            }
                        }
                        else
                            if (invalidDates == 0)
                        {
                            sNotes.Add(soapNoteListViewModel);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error building soapnote list data");
                analyticsService.TrackErrorByMethodName(e, "BuildNotes");
            }

            // Drafts and saved notes are sorted together by ResponseTimestampUTC.
            return sNotes.OrderByDescending(x => x.ResponseTimestampUTC).ToList();
        }

        /// <summary>
        /// Retrieves the drafts and builds them
        /// </summary>
        private static void GetDraftSoapNotes(List<SoapNoteListViewModel> sNotes, IUnitOfWork unitOfWork, IAnalyticsService analyticsService, Guid userId, Guid studentCaseId, SoapNoteTemplates defaultTemplate, bool loadAnswers)
        {
            // Records draft ids already added, so a draft returned more than once by the
            // repository appears only once in sNotes.
            Dictionary<Guid, Guid> drafts = new Dictionary<Guid, Guid>();
            var caseDrafts = unitOfWork.SoapNoteDraftRepository.GetSoapNoteDrafts(userId, studentCaseId);
            try
            {

                foreach (SoapNoteDraftLookup draft in caseDrafts)
                {
                    // only add drafts that don't already exist in the draft dictionary
                    if (!drafts.ContainsKey(draft.DraftId))
                    {
                        drafts.Add(draft.DraftId, draft.DraftId);

                        // An empty FormId or template id falls back to the default template, whose
                        // ids are stored as strings and parsed here. A parse failure or a null
                        // default template lands in the catch and stops the remaining drafts.
                        var viewModel = new SoapNoteListViewModel()
                        {
                            SoapNoteResponseId = draft.SoapNoteResponseId,
                            ResponseTimestampUTC = draft.ResponseTimeUTC,
                            IsDraft = true,
                            FormId = draft.FormId != Guid.Empty ? draft.FormId : Guid.Parse(defaultTemplate.FormId),
                            SoapNoteTemplateId = draft.SoapNoteTemplateId != Guid.Empty ? draft.SoapNoteTemplateId : Guid.Parse(defaultTemplate.SoapNoteTemplateId),
                            PortalUserId = draft.TherapistId,
                            DraftId = draft.DraftId,
                            TherapistName = draft.TherapistName,
                            LastUpdatedDate = draft.DateLastUpdated
                        };

                        if (loadAnswers && draft != null)
                        {
                            // Answers come from a second fetch of the full draft. A null result
                            // leaves the draft with its initial empty Answers list.
                            var draftAnswers = unitOfWork.SoapNoteDraftRepository.GetSoapNoteDraft(draft.DraftId);
                            if (draftAnswers != null)
                            {
                                var answerdDrafts = draftAnswers.RetrieveData<List<ResponseAnswersDraft>>();

                                // Draft answers are marked IsValidDateRange true without a CanShow
                                // check, and drafts are never filtered by date.
                                List<SoapNoteAnswerViewModel> draftViewModels = answerdDrafts.Select(x =>
                                    new SoapNoteAnswerViewModel()
                                    {
                                        FormResponseAnswerId = x.FormResponseAnswerId,
                                        FormEntryId = x.FormEntryId,
                                        Answer = x.Answer,
                                        FormResponseId = x.FormResponseId,
                                        IsValidDateRange = true
                                    })
                                    .ToList();

                                viewModel.AddAnswers(draftViewModels);
                            }
                        }

                        sNotes.Add(viewModel);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are tracked through analytics only, not written to the Serilog log.
                // Drafts added before the failure stay in sNotes.
                analyticsService.TrackErrorByMethodName(e, "GetDraftSoapNotes");
            }

        }

        // The server does not allow inserting start/ends times on notes that are over 30 days old, or in the future, so we have to ensure that we cannot show those to the user
        private static bool CanShow(string answer, IList<FormEntries> formEntries, Guid formEntryId, IAnalyticsService analyticsService)
        {
            // Returns false only when a date-time entry's answer parses to a date outside the
            // valid range. Unknown entries, non-date-time entries, unparsable answers and any
            // exception all return true.
            try
            {
                // SingleOrDefault throws if two entries share the id, and the catch then turns
                // that into a true result.
                var entry = formEntries.SingleOrDefault(x => x.FormEntryId == formEntryId);

                if (entry == null)
                {
                    // if we cannot find the entity, than it does not really matter
                    return true;
                }

                // The entry type comes from its CustomEntryIdentifier through
                // SoapNoteFormatting.GetDefaultTime, and only TemplateDateTime.DateTime answers
                // are checked.
                var soapNoteFormatting = new Domain.Services.SoapNoteFormatting();
                // if this is a date time
                if (soapNoteFormatting.GetDefaultTime(entry.CustomEntryIdentifier) == TemplateDateTime.DateTime)
                {
                    // than validate the date format before attempting to parse it
                    if (DateTime.TryParse(answer, out DateTime dt))
                    {
                        // DateTime.TryParse uses the current culture, so the same answer text can
                        // parse differently under other regional settings.
                        return IsSoapNoteDateTimeValid(dt);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Date formatting error");
                analyticsService.TrackErrorByMethodName(e, "CanShow");
            }
            
            return true;
        }

        private static bool IsSoapNoteDateTimeValid(DateTime dateTime)
        {
            // Days is truncated toward zero, which widens the window. An answer 30 days and 23
            // hours ago gives Days 30 and passes, while 31 days gives 31 and fails. A time 12
            // hours in the future gives a negative span with Days 0, so it also passes.
            TimeSpan span = DateTime.UtcNow - dateTime;

            return span.Days <= 30 && span.Days >= 0;
        }

        private static void RemovePreviousAnswers(List<FormResponseAnswers> answers, IFormResponseAnswerRepository responseAnswerRepository)
        {
            try
            {
                // Deletes the answers one at a time. An exception is logged and stops the rest,
                // leaving later answers in place.
                foreach (var item in answers)
                {
                    responseAnswerRepository.Delete(item);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error deleting previous response answers");
            }
        }
    }
}
