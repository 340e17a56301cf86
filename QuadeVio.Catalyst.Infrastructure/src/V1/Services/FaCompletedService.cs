/*
 * Builds the title and message shown when an assessment's sessions are completed, and exposes the
 * stored conditions from the repository.
 */
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.Services
{
    public class FaCompletedService
    {
        public static string Message(int sessionCount)
        {
            return sessionCount.ToString() +
              " sessions for this assessment have been completed. To review or add additional sessions to this assessment, please navigate to the Catalyst Web Portal";
        }

        /// <summary>
        /// Wraps the name in double quotes, so Intake gives "Intake" Completed.
        /// </summary>
        public static string Title(string name)
        {
            return string.Format("\"{0}\" Completed", name);
        }

        public static System.Collections.Generic.IList<Condition> Conditions
        {
            get
            {
                // Queried again from the repository on every get.
                return AppSingleton.Repository.GetConditions();
            }
        }
    }
}
