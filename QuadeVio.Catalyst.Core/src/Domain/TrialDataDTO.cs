/*
 * Collects raw data records into one list per data type so they can be passed around together. The
 * constructor creates all nine lists empty, so HasAny can call Any on each one without a null
 * check. HasAny reports whether any list holds at least one record.
 */
using QuadeVio.Catalyst.Domain;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Domain
{
    public class TrialDataDTO
    {
        public List<RawData.TargetEchoicData> EchoicData { get; set; }
        public List<RawData.TargetQuantityData> QuantityData { get; set; }
        public List<RawData.TAStepData> TaskAnalysisData { get; set; }
        public List<RawData.TargetDurationData> DurationData { get; set; }
        public List<RawData.TargetFluencyData> FluencyData { get; set; }
        public List<RawData.TargetAnecdoteData> AnecdotalData { get; set; }

        // Everything for DTT including FREQ is in Target DTT
        public List<RawData.ToiletData> ToiletData { get; set; }
        /// <summary>
        /// TargetData records, the type returned by Target.RecordAccuracy, go in this list.
        /// </summary>
        public List<RawData.TargetData> DTTData { get; set; }
        public List<RawData.PreferenceItemData> PreferenceItemData { get; set; }

        public TrialDataDTO()
        {
            DTTData = new List<RawData.TargetData>();
            DurationData = new List<RawData.TargetDurationData>();
            TaskAnalysisData = new List<RawData.TAStepData>();
            QuantityData = new List<RawData.TargetQuantityData>();
            FluencyData = new List<RawData.TargetFluencyData>();
            AnecdotalData = new List<RawData.TargetAnecdoteData>();
            EchoicData = new List<RawData.TargetEchoicData>();
            ToiletData = new List<RawData.ToiletData>();
            PreferenceItemData = new List<RawData.PreferenceItemData>();
        }

        /// <summary>
        /// Stops at the first non-empty list. If a setter has replaced a list with null, Any throws
        /// ArgumentNullException.
        /// </summary>
        public bool HasAny()
        {
            if (DTTData.Any()) return true;
            if (DurationData.Any()) return true;
            if (TaskAnalysisData.Any()) return true;
            if (QuantityData.Any()) return true;
            if (FluencyData.Any()) return true;
            if (AnecdotalData.Any()) return true;
            if (EchoicData.Any()) return true;
            if (ToiletData.Any()) return true;
            if (PreferenceItemData.Any()) return true;

            return false;
        }
    }
}
