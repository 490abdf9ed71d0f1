/*
 * Accumulates ping outcomes for one named host. AddSuccess and AddFailure each count one send, and
 * the derived values come from the running totals.
 */
namespace VTradePro.App_Code.UI.Component.CmptTools
{
    public class PingStatistics
    {
        private long _totalRtt = 0;
        public string Name { get; private set; }
        public string Host { get; private set; }
        public long SentCount { get; private set; }
        public long SuccessCount { get; private set; }
        public long FailedCount => SentCount - SuccessCount;
        public long LastRtt { get; private set; }
        public long MinRtt { get; private set; }
        public long MaxRtt { get; private set; }
        public string LastError { get; private set; }

        public PingStatistics(string name, string host)
        {
            Name = name;
            Host = host;
            Reset();
        }

        /// <summary>
        /// Mean over successes only, so RTTs of 10 and 30 give 20; it is 0 when nothing succeeded.
        /// </summary>
        public double AvgRtt => SuccessCount > 0 ? (double)_totalRtt / SuccessCount : 0;
        /// <summary>
        /// Percentage of sends that failed: 4 sent with 3 successes gives 25.
        /// </summary>
        public double LossRate => SentCount > 0 ? (double)FailedCount * 100 / SentCount : 0;

        public void AddSuccess(long rtt)
        {
            SentCount++;
            SuccessCount++;
            LastRtt = rtt;
            _totalRtt += rtt;
            if (rtt < MinRtt) MinRtt = rtt;
            if (rtt > MaxRtt) MaxRtt = rtt;
            LastError = string.Empty;

        }

        public void AddFailure(string error)
        {
            SentCount++;
            // A LastRtt of -1 marks the last send as failed; totals, MinRtt and MaxRtt are left
            // untouched.
            LastRtt = -1;
            LastError = error ?? "失败";
        }

        public void Reset()
        {
            SentCount = 0;
            SuccessCount = 0;
            LastRtt = 0;
            // Starts at long.MaxValue so the first success replaces it, and it stays there until a
            // success arrives.
            MinRtt = long.MaxValue;
            MaxRtt = 0;
            _totalRtt = 0;
            LastError = string.Empty;
        }
    }
}
