/*
 * Tests the threading helpers. ThreadProxy.Execute runs a method and reports through a callback,
 * and RunWithTime retries failing calls within a time limit. GTATask runs through TaskEngine and
 * can be stopped, and Multitask runs a list of inputs with a bound on how many run at once. The
 * Run helper turns a callback-based call into a blocking wait.
 */
using System;
using System.Threading;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Xunit;

namespace Core.Tests
{
    public class ThreadProxyTests
    {
        /// <summary>
        /// Blocks until the callback fires, failing after ten seconds, and returns what the
        /// callback received.
        /// </summary>
        private static ThreadProxyCallbackResult Run(Action<Action<ThreadProxyCallbackResult>> start)
        {
            ThreadProxyCallbackResult result = null;
            using (var done = new ManualResetEvent(false))
            {
                start(r => { result = r; done.Set(); });
                Assert.True(done.WaitOne(10000));
            }
            return result;
        }

        [Fact]
        public void ExecuteHandsTheResultAndTheUserStateToTheCallback()
        {
            // 6 and 7 go to the lambda, giving 42, and "state" comes back as Tag.
            var result = Run(callback => ThreadProxy.Execute<int, int, int>((a, b) => a * b, 6, 7, callback, "state"));
            Assert.False(result.HasError);
            Assert.Equal(42, result.Result);
            Assert.Equal("state", result.Tag);
        }

        [Fact]
        public void ExecuteHandsTheMethodsOwnExceptionToTheCallback()
        {
            // The exception is not thrown to the caller; it arrives in Error with HasError set.
            var result = Run(callback => ThreadProxy.Execute(() => { throw new InvalidOperationException("boom"); }, callback));
            Assert.True(result.HasError);
            Assert.IsType<InvalidOperationException>(result.Error);
            Assert.Equal("boom", result.Error.Message);
        }

        [Fact]
        public void RunWithTimeGivesUpAfterTheTimeout()
        {
            // With a last argument of 1, the 3-second body does not finish in time and
            // ResiableException is thrown. With 5, the body throws on calls 1 and 2 and returns 3
            // on the third, so failed calls are retried and the successful result is returned.
            Assert.Throws<ResiableException>(() => ThreadProxy.RunWithTime(3, () => { Thread.Sleep(3000); return 1; }, 1));
            int calls = 0;
            Assert.Equal(3, ThreadProxy.RunWithTime(3, () => { if (++calls < 3) throw new InvalidOperationException(); return calls; }, 5));
        }

        [Fact]
        public void GTATaskRunsWithItselfAsLastArgumentAndCanBeStopped()
        {
            using (var done = new ManualResetEvent(false))
            {
                object result = null;
                // 41 becomes the delegate's int argument and the task fills its GTATask parameter,
                // so the result is 42.
                var task = new GTATask("sum", new Func<int, GTATask, int>((n, t) => { t.Message = "working"; return n + 1; }), true, true, 41);
                task.TaskCompleted += (s, e) => { result = e.Result; done.Set(); };
                TaskEngine.AddTask(task);
                Assert.True(done.WaitOne(10000));
                Assert.Equal(42, result);
                Assert.Equal(TaskState.Finished, task.State);
                // A finished task stays reachable in TaskEngine.Tasks by its TaskID.
                Assert.Same(task, TaskEngine.Tasks[task.TaskID]);
            }

            using (var started = new ManualResetEvent(false))
            using (var done = new ManualResetEvent(false))
            {
                // The loop only sleeps and calls CheckIsPause, so it ends only through
                // Stop(false). The task must still raise TaskCompleted, end in the Stopped state
                // and record no Error.
                var task = new GTATask("loop", new Action<GTATask>(t => { started.Set(); while (true) { Thread.Sleep(10); t.CheckIsPause(); } }));
                task.TaskCompleted += (s, e) => done.Set();
                TaskEngine.AddTask(task);
                Assert.True(started.WaitOne(10000));
                task.Stop(false);
                Assert.True(done.WaitOne(10000));
                Assert.Equal(TaskState.Stopped, task.State);
                Assert.Null(task.Error);
            }
        }
    
        [Fact]
        public void MultitaskRunsEveryItemAndKeepsTheFailedOnesApart()
        {
            int statusChanges = 0, running = 0, maxRunning = 0;
            // Two workers over five inputs. The body counts, under a lock, how many calls run at
            // once, so the limit of 2 can be checked.
            using (var tasks = new JSON.GTA.Multitask<int, int>(2, new[] { 1, 2, 3, 4, 5 }, n =>
            {
                lock (this) maxRunning = Math.Max(maxRunning, ++running);
                Thread.Sleep(20);
                lock (this) running--;
                // Input 3 throws, so it lands in ErrorDatas, and the other results 10, 20, 40 and
                // 50 are expected in FinishDatas in input order.
                if (n == 3) throw new InvalidOperationException("three");
                return n * 10;
            }))
            {
                tasks.StatusChanged += (s, e) => Interlocked.Increment(ref statusChanges);
                tasks.WaitAll();
                // FinishCount includes the failed item, and StatusChanged fires once per item.
                Assert.Equal(5, tasks.FinishCount);
                Assert.Equal(5, statusChanges);
                Assert.True(maxRunning <= 2);
                Assert.Equal(new[] { 10, 20, 40, 50 }, Array.ConvertAll(tasks.FinishDatas, d => d.Reulst));
                Assert.Equal(3, Assert.Single(tasks.ErrorDatas).Param);
            }
        }
    }
}
