/*
 * Checks how ThumbStatus_Counters splits tallies between one counter per worker and a shared
 * total, and that every ThumbStatus_Counter change raises Result.
 */
using System;
using Xunit;

namespace FenteTro.Tests
{
    public class CounterTests
    {
        [Fact]
        public void WorkerTalliesAddUpToTheTotal()
        {
            // Two workers, so worker 0 is at AllCounters[1] and worker 1 at AllCounters[2].
            // AllCounters[0] is the total.
            ThumbStatus_Counters counters = new ThumbStatus_Counters(2);
            counters.Add(ThumbManager.ThumbStatus.Waiting, 3L, 0);
            counters.Add(ThumbManager.ThumbStatus.Retrieved, 1);
            counters.AddFromWaiting(ThumbManager.ThumbStatus.Created, 0);
            // Worker 0 starts with 3 waiting. Two of them move to Created and Creation_Failed,
            // which leaves 1 waiting and 2 attempted. With worker 1's Retrieved, the total is 1
            // waiting and 3 attempted.
            counters.AddFromWaiting(ThumbManager.ThumbStatus.Creation_Failed, 0);

            Assert.Equal(1, counters.GetCounter(0).Waiting);
            Assert.Equal(2, counters.GetCounter(0).Attempted);
            Assert.Equal(1, counters.GetCounter(1).Attempted);
            Assert.Equal(1, counters.TotalCounter.Waiting);
            Assert.Equal(3, counters.TotalCounter.Attempted);
            Assert.Same(counters.TotalCounter, counters.AllCounters[0]);
            Assert.Same(counters.GetCounter(1), counters.AllCounters[2]);
        }

        [Fact]
        public void BadWorkerIndexLeavesTheTotalAlone()
        {
            ThumbStatus_Counters counters = new ThumbStatus_Counters(1);

            // One worker means index 1 is past the end. The test expects the throw to come before
            // anything reaches the total.
            Assert.Throws<IndexOutOfRangeException>(() => counters.Add(ThumbManager.ThumbStatus.Created, 1));

            Assert.Equal(0, counters.TotalCounter.Attempted);
        }

        [Fact]
        public void EveryChangeRaisesResult()
        {
            ThumbStatus_Counter counter = new ThumbStatus_Counter();
            ThumbStatus_Counter other = new ThumbStatus_Counter();
            other.Add(ThumbManager.ThumbStatus.Refreshed, 2L);
            string raised = "";
            counter.PropertyChanged += (sender, e) => raised += e.PropertyName + " ";

            counter.Add(ThumbManager.ThumbStatus.Original);
            counter.Add(other);
            counter.Reset();

            // Add by status, Add of another counter and Reset each raise PropertyChanged once,
            // always for Result.
            Assert.Equal("Result Result Result ", raised);
            Assert.Equal(0, counter.Attempted);
        }
    }
}
