/*
 * Keeps a queue of command logs in the SQL store reached through AppSingleton.Repository, where
 * entries are inserted, listed, counted and removed one at a time.
 */
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Shared.Enums;
using QuadeVio.Catalyst.Core.Interfaces;
using System.Collections.Generic;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class CommandLogRepository : ICommandLogRepository

    {
		public int CommandLogCount()
		{
			return AppSingleton.Repository.Session.GetTableCount<CommandLog>();
		}

		public bool CreateCommandLog(CommandLog commandLog)
        {
            try
            {
                // The eight arguments follow the column list order, and no id value is supplied.
                String sql = "INSERT INTO COMMANDLOG(OrganizationId,UserId,CommandType,CommandText,CreatedDate,UTCOffset,DeviceId,SyncAttempts) Values(?,?,?,?,?,?,?,?)";
                AppSingleton.Repository.BatchQuery(sql, commandLog.OrganizationId, commandLog.UserId, commandLog.CommandType, commandLog.CommandText,
                                                   commandLog.CreatedDate, commandLog.UTCOffset,
                                                   commandLog.DeviceId, commandLog.SyncAttempts);
                // Returns true only when the insert raised no exception; a failure is logged and
                // gives false.
                return true;
            }
            catch (Exception ex)
            {
				Log.Error(ex, "Error creating command Log");
            }

            return false;
        }


        public bool IsCommandLogEmpty()
        {
            // Gives the same count as CommandLogCount, compared with zero.
            return (AppSingleton.Repository.Session.GetTableCount<CommandLog>() == 0);
        }

        public IList<CommandLog> GetCommandLogs()
        {
            // There is no ORDER BY, so rows come back in whatever order the database yields.
            return AppSingleton.Repository.Session.Query<CommandLog>("select * from CommandLog", false);
        }

        public bool RemoveCommandLog(CommandLog commandLog)
        {
            // Returns the DeleteObject result unchanged, and exceptions are not caught here.
            return AppSingleton.Repository.Session.DeleteObject(commandLog);
        }
    }
}
