/*
 * Base class for target UI strategies; holds the target being worked on along with the student and
 * user taken from TeachingService.
 */
using Xamarin.Essentials;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public class TargetStrategy
    {
        protected readonly Target target;
        protected readonly Student student;
        protected readonly User user;

        /// <summary>
        /// Student and user are read once here, so the instance keeps the ones that were current at
        /// construction.
        /// </summary>
        public TargetStrategy(Target target)
        {
            this.target = target;
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;
        }
    }
}
