using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Data.Tests;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The main window's unfinished tasks (MainWindow.ReadUnfinishedTasks, once the window is idle): a mail
    /// task stopped half way is read back at the next start and goes on where it stopped; run in the
    /// program's domain (the store is beneath the program folder).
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

            Assert.Throws<OperationCanceledException>(() => new SendEmailBLL(task, 1).Send((t, isWait, isComplete) => { throw new OperationCanceledException(); }));

            var unfinished = SendEmailBLL.ReadUnfinishedTasks().Single(t => t.Guid == task.Guid);
            Assert.Equal(SendStatus.Pause, unfinished.Status);
            Assert.Equal(1, unfinished.Postion);
            Assert.Equal(SendStatus.Error, unfinished.Datas[0].Status);

            new SendEmailBLL(unfinished, 1).Send(null);
            Assert.Equal(2, unfinished.FailCount);
            Assert.DoesNotContain(SendEmailBLL.ReadUnfinishedTasks(), t => t.Guid == task.Guid);
        }
    }
}
