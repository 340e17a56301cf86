/*
 * Pulls a student's recorded trial data from the remote API, copies it into local storage, and
 * then queues trial-count updates for the student's live targets. GetNewRemoteTrialData refreshes
 * the sync token, fetches one TrialDataModel, and passes each of its nine lists to a private
 * saver. Each saver does the same thing: look the record up by its id, Create or Update the model
 * through the unit of work, then build the matching domain object and Save it through the same
 * repository. Once the lists are written, each active or active-probe target gets an
 * UpdateTrialCount command holding today's count. Only an exception makes the method return false;
 * a missing or empty response still returns true.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Models.Read.Data;
using QuadeVio.Catalyst.RealmDomain.RawData;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// Keeps no per-call state; the organization and student come in as arguments on each call, and
    /// the four services are only stored by the constructor.
    /// </summary>
    public class TrialDataClient : ITrialDataService
    {
        /// <summary>
        /// Supplies the token that is passed to the request provider with the fetch.
        /// </summary>
        private IAuthTokenService authTokenService;
        private IRequestProvider provider;
        private IUnitOfWork unitOfWork;
        /// <summary>
        /// Used only to call Refresh before each fetch.
        /// </summary>
        private ISyncTokenService syncTokenService;

        public TrialDataClient(IAuthTokenService authTokenService, IRequestProvider provider, IUnitOfWork unitOfWork, ISyncTokenService syncTokenService)
        {
            this.authTokenService = authTokenService;
            this.provider = provider;
            this.unitOfWork = unitOfWork;
            this.syncTokenService = syncTokenService;
        }

        /// <summary>
        /// Returns true when the try block finishes, including when the server sends nothing.
        /// Returns false only when a step inside it throws, and the catch swallows that exception.
        /// </summary>
        public async Task<bool> GetNewRemoteTrialData(Guid organizationId, Guid studentCaseId)
        {
            try
            {
                // Runs first, so the request is sent only after the refresh completes; if the
                // refresh throws, nothing is fetched and the method returns false.
                await this.syncTokenService.Refresh("Trial Data");

                // The Guids interpolate in their default hyphenated form; the configured endpoint
                // is prefixed on the next line to make the full address.
                string baseUrl = $"/v3/organizations/{organizationId}/students/{studentCaseId}/fetch";
                var uri = GlobalSetting.Instance.ApiEndPointUrl + baseUrl;
                var token = await authTokenService.GetToken();
                var remoteData = await this.provider.GetAsync<TrialDataModel>(uri, token);

                // A null model means nothing came back; it is logged and treated as success, so
                // callers still see true.
                if (remoteData == null)
                {
                    Platform.Console.WriteLine("remoteData.Data was null");
                    return true;
                }

                // An empty model skips both the saves and the trial-count commands.
                if (!remoteData.HasAny())
                {
                    return true;
                }

                // The savers run in this fixed order and each ignores a null list, so a response
                // holding only some kinds of data writes just those; an exception in one saver
                // stops the rest.
                this.SaveDTTData(remoteData.DTTData);
                this.SaveDurationData(remoteData.DurationData);
                this.SaveEchoicData(remoteData.EchoicData);
                this.SaveFluencyData(remoteData.FluencyData);
                this.SaveTAStepData(remoteData.TaskAnalysisData);
                this.SaveToiletingData(remoteData.ToiletData);
                this.SaveAnecdoteData(remoteData.AnecdotalData);
                this.SaveQuantityData(remoteData.QuantityData);
                this.SavePreferenceData(remoteData.PreferenceItemData);
                
                // Note that this doesn't interact with the unitOfWork
                var activeTargets = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Active, studentCaseId);
                // Targets in either status get their trial counts queued.
                var activeProbeTargets = AppSingleton.Repository.GetTargetsByStatus(TargetStatus.ActiveProbe, studentCaseId);
                // Union drops repeats using the targets' default equality, so a target found by
                // both queries is not queued a second time.
                var targetsToUpdate = activeTargets.Union(activeProbeTargets);

                // Read once before the loop; every command below is logged under this user.
                var userId = TeachingService.Instance.UserId;

                foreach (var target in targetsToUpdate)
                {
                    // DateTime.Now.Date is local midnight today, so the summary covers the
                    // device's current day. For example, at 23:30 local time the date is still
                    // today even if the UTC date has already moved on.
                    var targetDataSummary = AppSingleton.Repository.GetDataSummaryForTarget(target, DateTime.Now.Date);
                    // The command carries the target's id and the TrialCount from today's summary.
                    var command = new UpdateTrialCount(target.TargetId, targetDataSummary.TrialCount);
                    CommandLogService.Instance.AddToCommandLog(command, userId, organizationId);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logged to Serilog and to the platform console; execution then falls through to
                // return false.
                Log.Error(ex, "Error fetching trial data");
                Platform.Console.WriteLine(ex.ToString());
            }
            return false;
        }
        
        /// <summary>
        /// Keyed on DataId, not TargetDataId. Unlike the other savers, it passes TimeStampUtc to
        /// the domain object unconverted, so its DateTime Kind stays whatever the model carried.
        /// </summary>
        private void SaveTAStepData(System.Collections.Generic.List<TAStepDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TAStepDataRepository.Get(trialData.DataId);
                // A null result marks a record that is new to this device; otherwise Update
                // replaces the stored record with the fetched model.
                if (trialsDataRealm == null)
                {
                    unitOfWork.TAStepDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TAStepDataRepository.Update(trialData);
                }

                // The second write of the same record, this time as the domain type, saved through
                // the same repository after Create or Update.
                var realmTargetData = new TAStepData(
                    trialData.DataId,
                    trialData.TargetId,
                    trialData.StepId,
                    trialData.Correct,
                    trialData.TherapistId,
                    trialData.LocationId,
                    trialData.PromptCodeId,
                    trialData.Abbreviation,
                    trialData.TimeStampUtc,
                    trialData.TimeStampOffset,
                    trialData.TrialId);

                unitOfWork.TAStepDataRepository.Save(realmTargetData);
            }
        }

        /// <summary>
        /// Same lookup-then-write steps, keyed on TargetDataId; the anecdote's Text and SessionKind
        /// are carried into the domain object.
        /// </summary>
        private void SaveAnecdoteData(System.Collections.Generic.List<TargetAnecdoteDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetAnecdoteDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetAnecdoteDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetAnecdoteDataRepository.Update(trialData);
                }

                // SpecifyKind marks the time as UTC before it is wrapped, which gives an offset of
                // zero. Otherwise, 10:00 with Unspecified kind would be read as local time: on a
                // device at +02:00 it would become 10:00+02:00, which is 08:00 UTC.
                var realmTargetData = new TargetAnecdoteData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.Text,
                    trialData.SessionKind,
                    trialData.LocationId);

                unitOfWork.TargetAnecdoteDataRepository.Save(realmTargetData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; the domain object keeps the independent-response value together
        /// with both the prompt code id and its abbreviation.
        /// </summary>
        private void SaveDTTData(System.Collections.Generic.List<TargetDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetDataRepository.Update(trialData);
                }

                // Uses the same UTC wrapping as SaveAnecdoteData, so the stored offset is zero
                // whatever the device's time zone.
                var realmTargetData = new TargetData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.SessionKind,
                    trialData.IndependentResponse,
                    trialData.PromptCodeId,
                    trialData.LocationId,
                    trialData.PromptCodeAbbrev);

                unitOfWork.TargetDataRepository.Save(realmTargetData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; DurationInSeconds passes through unchanged, so a value of 90
        /// stays 90 seconds.
        /// </summary>
        private void SaveDurationData(System.Collections.Generic.List<TargetDurationDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetDurationDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetDurationDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetDurationDataRepository.Update(trialData);
                }

                var realmTargetDurationData = new TargetDurationData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.SessionKind,
                    trialData.LocationId,
                    trialData.DurationInSeconds);

                unitOfWork.TargetDurationDataRepository.Save(realmTargetDurationData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; the BmOn, BmOff, UriOn, UriOff, NoVoid and Duration values go
        /// into the domain object as they arrive, and nothing here checks them against each other.
        /// </summary>
        private void SaveToiletingData(System.Collections.Generic.List<TargetToiletDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetToiletDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetToiletDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetToiletDataRepository.Update(trialData);
                }

                var realmToiletData = new TargetToiletData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.PromptCodeId,
                    trialData.Abbreviation,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.SessionKind,
                    trialData.BmOn,
                    trialData.BmOff,
                    trialData.UriOn,
                    trialData.UriOff,
                    trialData.NoVoid,
                    trialData.Duration,
                    trialData.LocationId);

                unitOfWork.TargetToiletDataRepository.Save(realmToiletData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; the five rating fields, Volume through Rhythm, are copied in
        /// constructor order.
        /// </summary>
        private void SaveEchoicData(System.Collections.Generic.List<TargetEchoicDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetEchoicDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetEchoicDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetEchoicDataRepository.Update(trialData);
                }

                var realmEchoicData = new TargetEchoicData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.SessionKind,
                    trialData.LocationId,
                    trialData.Volume,
                    trialData.Articulation,
                    trialData.Intonation,
                    trialData.Speed,
                    trialData.Rhythm);

                unitOfWork.TargetEchoicDataRepository.Save(realmEchoicData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; this constructor takes SessionKind before the timestamps, unlike
        /// its neighbours, so the arguments must follow each constructor's own order.
        /// </summary>
        private void SaveFluencyData(System.Collections.Generic.List<TargetFluencyDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetFluencyDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetFluencyDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetFluencyDataRepository.Update(trialData);
                }

                var realmFluencyData = new TargetFluencyData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.SessionKind,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.LocationId,
                    trialData.DurationInSeconds,
                    trialData.Count);

                unitOfWork.TargetFluencyDataRepository.Save(realmFluencyData);
            }
        }

        /// <summary>
        /// Keyed on TargetDataId; in this constructor Quantity comes before SessionKind.
        /// </summary>
        private void SaveQuantityData(System.Collections.Generic.List<TargetQuantityDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.TargetQuantityDataRepository.Get(trialData.TargetDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.TargetQuantityDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.TargetQuantityDataRepository.Update(trialData);
                }

                var realmQuantityData = new TargetQuantityData(
                    trialData.TargetDataId,
                    trialData.TargetId,
                    trialData.TherapistId,
                    trialData.TimeStampOffset,
                    new DateTimeOffset(DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc)),
                    trialData.Quantity,
                    trialData.SessionKind,
                    trialData.LocationId);

                unitOfWork.TargetQuantityDataRepository.Save(realmQuantityData);
            }
        }

        /// <summary>
        /// Keyed on PreferenceItemDataId rather than a target data id; each record also carries
        /// PreferenceId, SessionId and SessionIndex.
        /// </summary>
        private void SavePreferenceData(System.Collections.Generic.List<PreferenceItemDataModel> data)
        {
            if (data == null)
            {
                return;
            }

            foreach (var trialData in data)
            {
                var trialsDataRealm = unitOfWork.PreferenceItemDataRepository.Get(trialData.PreferenceItemDataId);
                if (trialsDataRealm == null)
                {
                    unitOfWork.PreferenceItemDataRepository.Create(trialData);
                }
                else
                {
                    unitOfWork.PreferenceItemDataRepository.Update(trialData);
                }

                // The UTC-marked copy of the timestamp is built only when the model has a
                // Duration. With no Duration, the offset argument after Value is null; with one,
                // it is TimeStampUtc marked UTC, at offset zero.
                DateTime? dateTimeUtc = null;
                if (trialData.Duration.HasValue)
                {
				    dateTimeUtc = DateTime.SpecifyKind(trialData.TimeStampUtc, DateTimeKind.Utc);
				}

                // TimeStampUtc is also passed unconverted as the fifth argument, alongside the
                // nullable offset built above.
                var realmPreferenceData = new PreferenceItemData(
					trialData.PreferenceItemDataId,
					trialData.PreferenceItemId,
					trialData.PreferenceId,
					trialData.TimeStampOffset,
                    trialData.TimeStampUtc,
					trialData.SessionId,
					trialData.SessionIndex,
					trialData.ItemName,
					trialData.Measurement,
                    trialData.Value,
                    dateTimeUtc == null ? (DateTimeOffset?)null : new DateTimeOffset(dateTimeUtc.Value),
					trialData.IsComplete);

                unitOfWork.PreferenceItemDataRepository.Save(realmPreferenceData);
            }
        }
    }
}
