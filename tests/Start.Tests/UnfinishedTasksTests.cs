/*
 * Checks that interrupted work is stored and resumed. A SendEmailTask is stopped by its progress
 * callback, read back as paused at position 1, finished with a second Send, and after that it is
 * no longer listed. A TaskRecordBase subclass runs three rows while row b throws and one row is
 * unselected; it is read back with only the first row completed, and ExecuteItem then runs only b.
 * Row's static Executed list and Offline flag let the test steer and observe rows, including the
 * copies that come back from storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Data.Tests;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The main window's unfinished tasks (MainWindow.ReadUnfinishedTasks, once the window is idle): a mail
    /// task stopped half way and a task record with a failed row are read back at the next start and go on
    /// where they stopped; run in the program's domain (the stores are beneath the program folder).
    /// </summary>
    public class UnfinishedTasksTests
    {
        [Fact]
        public void AStoppedMailTaskIsReadBackAndGoneOnceItEnds()
        {
            ProgramHost.Run(MailTaskReadBack);
        }

        private static void MailTaskReadBack()
        {
            // Binding to port 0 and stopping again gives a port with nothing listening, so every
            // mail send here fails to connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var task = new SendEmailTask
            {
                IntervalSeconds = 0,
                Template = new EmailTemplate { Subject = "Hi", Content = "Hello" },
                Accounts = new[] { new EmailAccount { Host = "127.0.0.1", Prot = port, Email = "shop@example.com", DisplayName = "Shop", Password = "p" } },
                Datas = new[] { new SendEmailTask.Data { Email = "a@example.com" }, new SendEmailTask.Data { Email = "b@example.com" } },
            };

            // The callback throws on its first call, and Send lets the OperationCanceledException
            // through, leaving the task stored as unfinished.
            Assert.Throws<OperationCanceledException>(() => new SendEmailBLL(task, 1).Send((t, isWait, isComplete) => { throw new OperationCanceledException(); }));

            var unfinished = SendEmailBLL.ReadUnfinishedTasks().Single(t => t.Guid == task.Guid);
            Assert.Equal(SendStatus.Pause, unfinished.Status);
            Assert.Equal(1, unfinished.Postion);
            Assert.Equal(SendStatus.Error, unfinished.Datas[0].Status);

            // Goes on from position 1 with the second recipient, which also fails, so FailCount 2
            // includes the first recipient's failure from the earlier run.
            new SendEmailBLL(unfinished, 1).Send(null);
            Assert.Equal(2, unfinished.FailCount);
            Assert.DoesNotContain(SendEmailBLL.ReadUnfinishedTasks(), t => t.Guid == task.Guid);
        }

        [Serializable]
        private class Row : TaskRecordData
        {
            /// <summary>
            /// Static so the read-back Row copies add to the same list; locked because rows may
            /// execute on a task thread.
            /// </summary>
            public static readonly List<string> Executed = new List<string>();
            public static bool Offline;

            public Row(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            /// <summary>
            /// Returning true marks the row done; the thrown message is what the read-back row
            /// keeps as its Message.
            /// </summary>
            protected override bool OnExecute(object[] parameters)
            {
                if (Name == "b" && Offline)
                    throw new InvalidOperationException("offline");
                lock (Executed)
                    Executed.Add(Name + ":" + parameters[0]);
                return true;
            }
        }

        [Serializable]
        private class Record : TaskRecordBase
        {
            public Record(params Row[] rows)
                : base("留言", true, rows)
            {
            }

            /// <summary>
            /// Passed to every row's OnExecute, so row a logs "a:hello".
            /// </summary>
            protected override object[] GetExecuteSingleArguments()
            {
                return new object[] { "hello" };
            }
        }

        [Fact]
        public void ARecordWithAFailedRowIsReadBackAndGoesOnWithThatRowOnly()
        {
            // the program's domain stays loaded: Mono may crash when a domain that ran task-bar tasks unloads
            var assembly = typeof(ProgramHost).Assembly.Location;
            // A separate domain rooted at the test assembly's folder with its config;
            // ExecuteAssembly runs that assembly's entry point there before DoCallBack runs
            // RecordReadBack in the same domain.
            var domain = AppDomain.CreateDomain("tasks", null, new AppDomainSetup { ApplicationBase = System.IO.Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            domain.ExecuteAssembly(assembly);
            domain.DoCallBack(RecordReadBack);
        }

        /// <summary>
        /// Any TaskCompleted sets the event, so only one task may run during the call.
        /// </summary>
        private static void RunAndWait(Action run)
        {
            using (var done = new ManualResetEvent(false))
            {
                EventHandler<TaskCompletedEventArgs> onCompleted = (sender, e) => done.Set();
                TaskEngine.TaskCompleted += onCompleted;
                try
                {
                    run();
                    Assert.True(done.WaitOne(10000));
                }
                finally
                {
                    TaskEngine.TaskCompleted -= onCompleted;
                }
            }
        }

        private static void RecordReadBack()
        {
            // Row c is unselected, so it never runs and stays not completed.
            var record = new Record(new Row("a"), new Row("b"), new Row("c") { IsSelected = false });
            Row.Offline = true;
            // Row a succeeds, b throws while Offline, and c is skipped, leaving Executed as
            // ["a:hello"].
            RunAndWait(record.Run);

            Assert.Equal(new[] { "a:hello" }, Row.Executed);
            var unfinished = TaskRecordBase.ReadUnfinished().Single(r => r.Id == record.Id);
            Assert.Equal("留言", unfinished.Title);
            Assert.Equal(new[] { true, false, false }, unfinished.Datas.Select(d => d.IsCompleted));
            Assert.Equal("offline", unfinished.Datas[1].Message);

            Row.Offline = false;
            // a is already done and c unselected, so only b runs, appending "b:hello"; after that
            // the record is no longer unfinished.
            RunAndWait(() => TaskRecordBase.ExecuteItem(unfinished));

            Assert.Equal(new[] { "a:hello", "b:hello" }, Row.Executed);
            Assert.DoesNotContain(TaskRecordBase.ReadUnfinished(), r => r.Id == record.Id);
        }
    }
}
