namespace QuadeVio.Catalyst.Domain.Services
{
    /// <summary>
    /// Counts the steps of a sync and the message to show for the current one.
    /// </summary>
    public class SyncProgress
    {
        public SyncProgress(int total)
        {
            Total = total;
        }

        public int Total { get; private set; }

        public int Completed { get; private set; }

        public string Message { get; private set; }

        public decimal CompletePercent => Total <= 0 ? 100m : System.Math.Min(100m, Completed * 100m / Total);

        public bool IsComplete => Completed >= Total;

        public void Increment()
        {
            Completed++;
        }

        public void UpdateMessage(string message)
        {
            Message = message;
        }
    }
}
