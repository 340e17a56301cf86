/*
 * Trial sheet date strategy that wraps another strategy. It captures the teaching service's
 * current student at construction and keeps its own CurrentDate, starting at the moment of
 * construction. It steps that date in GetUpdateDate, never past today, while UpdateDate is
 * forwarded to the wrapped strategy and does not touch CurrentDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Mobile.Droid.Model.Interfaces;

namespace QuadeVio.Catalyst.Mobile.Droid.Model.Strategy
{
    public class TrialSheetStrategy : ITrialSheetStrategy
    {
        private readonly ITrialSheetStrategy trialSheetStrategy;
        private readonly Student student;

        public TrialSheetStrategy(ITrialSheetStrategy trialSheetStrategy)
        {
            this.trialSheetStrategy = trialSheetStrategy;
            student = TeachingService.Instance.Student;
            CurrentDate = DateTime.Now;
        }

        public DateTime CurrentDate { get; private set; }

        public string InitialDate => "Trial Sheet  (" + CurrentDate.ToShortDateString() + ")";

        /// <summary>
        /// Queried from the repository on every access, returning maintenance-status targets for
        /// the student captured in the constructor.
        /// </summary>
        public IList<Target> Targets => AppSingleton.Repository.GetTargetsByStatus(TargetStatus.Maintain, student.StudentCaseId).ToList();

        public void UpdateDate(int arrow)
        {
            trialSheetStrategy.UpdateDate(arrow);
        }

        /// <summary>
        /// An arrow of 0 steps back one day and any other value steps forward. Forward moves stop
        /// at today. Example: starting today, arrow 1 gives tomorrow, which is clamped back to
        /// today at midnight, dropping the time of day.
        /// </summary>
        public string GetUpdateDate(int arrow)
        {
            if (arrow == 0 )
            {
                CurrentDate = CurrentDate.AddDays(-1);
            }
            else
            {
                CurrentDate = CurrentDate.AddDays(1);
            }
            if (CurrentDate.Date > DateTime.Today.Date)
            {
                CurrentDate = DateTime.Today;
            }

            return "Trial Sheet  (" + CurrentDate.ToShortDateString() + ")";
        }
    }
}
