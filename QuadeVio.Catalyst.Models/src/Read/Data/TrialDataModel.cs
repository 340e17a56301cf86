/*
 * Groups nine typed lists of data records for one trial and reports whether any of them holds a
 * record. The constructor gives every list an empty instance, so HasAny can call Any on each list
 * without null checks. A list replaced through its public setter must stay non-null, because
 * Enumerable.Any throws ArgumentNullException on null.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Models.Read.Data
{
    public class TrialDataModel
    {
        public TrialDataModel()
        {
            DTTData = new List<TargetDataModel>();
            DurationData = new List<TargetDurationDataModel>();
            TaskAnalysisData = new List<TAStepDataModel>();
            QuantityData = new List<TargetQuantityDataModel>();
            FluencyData = new List<TargetFluencyDataModel>();
            AnecdotalData = new List<TargetAnecdoteDataModel>();
            EchoicData = new List<TargetEchoicDataModel>();
            ToiletData = new List<TargetToiletDataModel>();
            PreferenceItemData = new List<PreferenceItemDataModel>();
        }

        public List<TargetEchoicDataModel> EchoicData { get; set; }

        public List<TargetQuantityDataModel> QuantityData { get; set; }

        public List<TAStepDataModel> TaskAnalysisData { get; set; }

        public List<TargetDurationDataModel> DurationData { get; set; }

        public List<TargetFluencyDataModel> FluencyData { get; set; }

        public List<TargetAnecdoteDataModel> AnecdotalData { get; set; }

        public List<TargetToiletDataModel> ToiletData { get; set; }

        public List<TargetDataModel> DTTData { get; set; }

        public List<PreferenceItemDataModel> PreferenceItemData { get; set; }

        /// <summary>
        /// Checks the lists one by one and returns true at the first non-empty list. It returns
        /// false only when all nine lists are empty. The check order changes only how many lists
        /// are visited: a trial holding only preference item data visits all nine.
        /// </summary>
        public bool HasAny()
        {
            if (DTTData.Any())
            {
                return true;
            }

            if (DurationData.Any())
            {
                return true;
            }

            if (TaskAnalysisData.Any())
            {
                return true;
            }

            if (QuantityData.Any())
            {
                return true;
            }

            if (FluencyData.Any())
            {
                return true;
            }

            if (AnecdotalData.Any())
            {
                return true;
            }

            if (EchoicData.Any())
            {
                return true;
            }

            if (ToiletData.Any())
            {
                return true;
            }

            if (PreferenceItemData.Any())
            {
                return true;
            }

            return false;

        }
    }
}
