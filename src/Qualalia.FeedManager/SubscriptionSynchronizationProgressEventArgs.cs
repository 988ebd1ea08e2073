/*
 * Wraps a single progress percentage for handlers of a synchronization-progress event. The value
 * is set once and exposed through a read-only property.
 */
using System;
using System.Linq;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// EventArgs containing a progress percentage.
    /// </summary>
    public class SubscriptionSynchronizationProgressEventArgs : EventArgs
    {
        private int progressPercentage;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionSynchronizationProgressEventArgs"/> class.
        /// </summary>
        /// <param name="progressPercentage">Percentage complete ranging from 
        /// 0 through 100.</param>
        public SubscriptionSynchronizationProgressEventArgs(int progressPercentage)
        {
            // The documented 0 to 100 range is not enforced here, so a value such as 150 or -5 is
            // stored and returned unchanged.
            this.progressPercentage = progressPercentage;
        }

        /// <summary>
        /// Percentage complete ranging from 0 through 100.
        /// </summary>
        public int ProgressPercentage
        {
            get { return progressPercentage; }
        }
    }
}
