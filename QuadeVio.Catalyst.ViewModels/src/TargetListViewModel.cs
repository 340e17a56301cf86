using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.ViewModels
{
    /// <summary>
    /// The targets of the running teaching session, with the interval schedules they use and the
    /// programs they are grouped under, as the teaching service lists them.
    /// </summary>
    public class TargetListViewModel
    {
        public TargetListViewModel()
        {
            var teachingService = TeachingService.Instance;
            TargetList = teachingService.GetTargetList();
            IntervalSchedules = teachingService.GetIntervalSchedules(TargetList);
            Headers = teachingService.GetHeaders(TargetList);
        }

        public IList<Target> TargetList { get; }

        public IList<IntervalSchedule> IntervalSchedules { get; }

        /// <summary>
        /// The program names, sorted, one group of targets each.
        /// </summary>
        public IList<string> Headers { get; }
    }
}
