namespace QuadeVio.Catalyst.Domain.Services
{
    /// <summary>
    /// How full a target's thermometer is: the trials run as a percentage of the trials desired.
    /// </summary>
    public class ThermometerCompletion
    {
        public int CompletionValue(int trialCount, int desiredTrials)
        {
            if (desiredTrials <= 0)
                return 100;

            return System.Math.Min(100, trialCount * 100 / desiredTrials);
        }
    }
}
