/*
 * Sliding-window throttle. Each Commit records the current time in a queue. Check first drops
 * timestamps older than Interval from the front, then compares the remaining count with Requests.
 * Check records nothing itself, so a request counts against the limit only once Commit is called
 * for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using Jalrivia.Shared.Utilities;

namespace Jalrivia.Shared.Utilities
{
    /// <summary>
    /// A simple rate limiter to enforce throttle policies.  Not terribly sophisticated as yet.
    /// </summary>
    public class RateLimiter
    {
        private string limiterName;
        /// <summary>
        /// Timestamps are in ascending order with the oldest at the front, which lets
        /// PurgeOldEntries stop at the first recent one.
        /// </summary>
        private Queue<DateTime> internalStorage = new Queue<DateTime>();

        public RateLimiter(string name, int requests, TimeSpan interval)
        {
            this.Requests = requests;
            this.Interval = interval;
            this.limiterName = name;
        }

        public int Requests
        {
            get;
            set;
        }

        public TimeSpan Interval
        {
            get;
            set;
        }

        /// <summary>
        /// Determines if the calling guard should be allowed to run
        /// </summary>
        public bool Check()
        {
            PurgeOldEntries();
            // With Requests 3 and Interval 10 s, commits at 0, 4 and 8 s make Check return false
            // until just after 10 s. At that point the first entry drops out and the count falls
            // to 2.
            return internalStorage.Count < this.Requests;
        }

        /// <summary>
        /// Records the current request time in the queue.
        /// </summary>
        public void Commit()
        {
            // Both branches enqueue the current time; only a non-empty queue is purged first.
            if (internalStorage.Count == 0)
            {
                this.internalStorage.Enqueue(DateTime.Now);
            }
            else
            {
                PurgeOldEntries();
                this.internalStorage.Enqueue(DateTime.Now);
            }
        }

        private void PurgeOldEntries()
        {
            while (internalStorage.Count > 0)
            {
                DateTime peekTime = internalStorage.Peek();

                // The comparison is strictly greater, so an entry exactly Interval old still
                // counts. DateTime.Now is local wall-clock time.
                if (DateTime.Now - peekTime > Interval)
                {
                    internalStorage.Dequeue();
                }
                else
                {
                    break;
                }
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (DateTime time in internalStorage)
            {
                sb.Append(string.Format("{0} ", time.ToLocalTime()));
            }

            return
            string.Format(
                "[LIMITER] {0} Requests {1} TimeStamp Count {2} CurrentTime {3} TimeStamp Queue {4}",
                limiterName, Requests, internalStorage.Count, DateTime.Now.ToLocalTime(), sb.ToString());
        }
    }
}
