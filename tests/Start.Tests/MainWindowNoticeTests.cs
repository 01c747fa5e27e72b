/*
 * Tests two notice paths on their own. In the first, a UDP client from SocketUdpFactory registers
 * its ClientIndentity with a server and passes received SocketMessages to a callback. In the
 * second, TaskEngine's static TaskAdded and TaskCompleted events fire around a task whose action
 * throws. The UDP test plays the server with a loopback UdpClient, reads the JSON identity the
 * client sends first, then replies to that sender with a serialized notice. The task test
 * subscribes before adding the task and unsubscribes in finally, because static events would
 * otherwise keep the handlers across tests.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JSON.GTA.Tasks;
using JSON.Libraries.Socket.Core;
using JSON.Libraries.Socket.Core.Message;
using Newtonsoft.Json;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// What the main window announces beneath its windows: the notice server's messages (MainWindow.Socket
    /// opens the UDP channel with the client's identity; a Notice becomes a ShowNoticeMessage window), and
    /// the task bar's added and completed tasks (TaskEngine.TaskAdded / TaskCompleted, which the main
    /// window's constructor wires).
    /// </summary>
    public class MainWindowNoticeTests
    {
        [Fact]
        public void TheNoticeServerLearnsTheClientAndItsNoticeComesBack()
        {
            // Port 0 lets the system pick a free port; the client is then pointed at the actual
            // LocalEndPoint.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var received = new ManualResetEvent(false))
            {
                // Written on the client's receive thread and read only after the wait, so the
                // event's Set orders the write before the reads below.
                SocketMessage notice = null;
                var identity = new ClientIndentity("client-hash", "1.0.0.0", 7, "seller01");
                using (SocketUdpFactory.CreateClient(identity, (IPEndPoint)server.Client.LocalEndPoint, message =>
                {
                    notice = message;
                    received.Set();
                }))
                {
                    // Without a timeout, Receive would block forever if the client never
                    // registered; with it, Receive throws after 10 seconds.
                    server.Client.ReceiveTimeout = 10000;
                    // Receive overwrites this with the sender's address, which becomes the reply
                    // target at Send.
                    var client = new IPEndPoint(IPAddress.Any, 0);
                    // The first datagram must be the identity as UTF-8 JSON; any other content
                    // fails the deserialize or the asserts.
                    var registered = JsonConvert.DeserializeObject<ClientIndentity>(Encoding.UTF8.GetString(server.Receive(ref client)));
                    Assert.Equal("client-hash", registered.ClientId);
                    Assert.Equal(7, registered.AccountId);
                    Assert.Equal("seller01", registered.AccountName);

                    var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new SocketMessage { MessageType = MessageType.Notice, Title = "通知", Content = "维护", MessageTime = new DateTime(2026, 12, 13) }));
                    server.Send(data, data.Length, client);
                    // Only proves the callback ran; the message fields are checked after the
                    // client is disposed.
                    Assert.True(received.WaitOne(10000));
                }
                Assert.Equal(MessageType.Notice, notice.MessageType);
                Assert.Equal("通知", notice.Title);
                Assert.Equal("维护", notice.Content);
            }
        }

        [Fact]
        public void TheTaskBarAnnouncesAnAddedTaskAndItsEndWithItsMessage()
        {
            // The action throws, so the task must end in TaskState.Error with the exception's text
            // as its Message.
            var task = new GTATask("群发", new Action(() => { throw new InvalidOperationException("账号无效"); }));
            GTATask added = null, completed = null;
            using (var done = new ManualResetEvent(false))
            {
                EventHandler<AddedTaskEventArgs> onAdded = (sender, e) => added = e.AddedTask;
                EventHandler<TaskCompletedEventArgs> onCompleted = (sender, e) =>
                {
                    // TaskCompleted is static, so tasks started elsewhere can also raise it; only
                    // this task's end sets the event.
                    if (e.CompletedTask == task)
                    {
                        completed = e.CompletedTask;
                        done.Set();
                    }
                };
                TaskEngine.TaskAdded += onAdded;
                TaskEngine.TaskCompleted += onCompleted;
                try
                {
                    TaskEngine.AddTask(task);
                    // Checked right after AddTask, so TaskAdded must be raised synchronously
                    // inside AddTask.
                    Assert.Same(task, added);
                    Assert.True(done.WaitOne(10000));
                }
                finally
                {
                    TaskEngine.TaskAdded -= onAdded;
                    TaskEngine.TaskCompleted -= onCompleted;
                }
            }
            Assert.Equal(TaskState.Error, completed.State);
            Assert.Equal("账号无效", completed.Message);
        }
    }
}
