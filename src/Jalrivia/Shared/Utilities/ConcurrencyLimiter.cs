namespace Jalrivia.Shared.Utilities
{
    /// <summary>
    /// Allows at most a number of requests in flight at once: Check tells whether another may
    /// start, and each started request is logged at its start and its end.
    /// </summary>
    public class ConcurrencyLimiter
    {
        private readonly string limiterName;
        private readonly int maxConcurrent;
        private int inFlight;

        public ConcurrencyLimiter(string name, int maxConcurrent)
        {
            this.limiterName = name;
            this.maxConcurrent = maxConcurrent;
        }

        public bool Check()
        {
            return inFlight < maxConcurrent;
        }

        public void LogStartRequest()
        {
            inFlight++;
        }

        public void LogEndRequest()
        {
            if (inFlight > 0)
            {
                inFlight--;
            }
        }
    }
}
