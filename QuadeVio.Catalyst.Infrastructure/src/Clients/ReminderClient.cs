/*
 * Syncs one student's reminders from the selective-sync API into SQL. GetRemindersAsync fetches a
 * token, calls the endpoint with the student id and ticks, and logs the call and its duration.
 * SaveSQL then applies each returned row in turn. Failures are tracked, logged and reported as
 * false.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class ReminderClient : BaseClient
    {
	    private const string baseUrl = "/v1/selectivesyncv2/organization";
		private readonly IRequestProvider requestProvider;
		private readonly IAuthTokenService authTokenService;
        private readonly IUnitOfWork unitOfWork;

        public ReminderClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService)
		: base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

		/// <summary>
		/// Returns true once every row is applied; a null response fails at model.Count and is
		/// reported as false through the catch.
		/// </summary>
		public async Task<bool> GetRemindersAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
	        try
	        {
		        Stopwatch watch = new Stopwatch();
		        watch.Start();

		        var token = await authTokenService.GetToken();
		        var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/reminders?updated={ticks}";
		        var model = requestProvider.GetAsync<List<ReminderModel>>(uri, token).GetAwaiter().GetResult();

		        watch.Stop();

		        DebugLog(nameof(GetRemindersAsync), uri, model.Count, "Reminders");
		        HttpCallLog(nameof(GetRemindersAsync), watch.Elapsed, organizationId, studentCaseId);

		        SaveSQL(model);
		        return true;
	        }
	        catch (Exception e)
	        {
		        TrackException(e, nameof(GetRemindersAsync));
		        var message = "Error syncing reminders";
				Log.Error(e, message);

				return false;
	        }
        }

		/// <summary>
		/// Rows are processed one by one with no batching. An exception on any row stops the loop
		/// and leaves the earlier rows already written.
		/// </summary>
		private void SaveSQL(List<ReminderModel> reminders)
        {
            if (reminders == null)
                return;

            foreach (var item in reminders)
            {
                // Rows flagged deleted are removed by id without checking that they exist locally,
                // and they never reach the upsert.
                if (item.IsDeleted)
                {
                    unitOfWork.ReminderRepository.Delete(item.ReminderId);
                    continue;
                }

                // Existing reminders are found by id in the shared session; absent ones are
                // created with all fields, including StudentCaseId.
                var reminder = AppSingleton.Repository.Session.Get<Reminder>(item.ReminderId);

                if (reminder == null)
                {
                    var entity = new Reminder
                    {
                        ReminderId = item.ReminderId,
                        StudentCaseId = item.StudentCaseId,
                        Title = item.Title,
                        Message = item.Message,
                        FromTime = item.FromTime,
                        ToTime = item.ToTime,
                        Interval = item.Interval,
                        DateLastUpdated = item.DateLastUpdated,
                        IsDeleted = item.IsDeleted
                    };

                    unitOfWork.ReminderRepository.Create(entity);
                }
                else
                {
                    // On update, ReminderId and StudentCaseId keep their stored values. IsDeleted
                    // is always false here because deleted rows were handled above.
                    reminder.Title = item.Title;
                    reminder.Message = item.Message;
                    reminder.FromTime = item.FromTime;
                    reminder.ToTime = item.ToTime;
                    reminder.Interval = item.Interval;
                    reminder.DateLastUpdated = item.DateLastUpdated;
                    reminder.IsDeleted = item.IsDeleted;
                    unitOfWork.ReminderRepository.Update(reminder);
                }
            }
        }
    }
}
