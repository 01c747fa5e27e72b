/*
 * Tests the bulk mail sender against a small SMTP server started on the loopback address inside
 * the test, then checks each recipient's status, the task's counters and what the server received.
 * Each test builds a SendEmailTask whose one account points at that server's port, runs
 * SendEmailBLL.Send, and reads the results from both the task and the server object. Both tests
 * run through ProgramHost.Run, so the code executes in the program domain. The server fills Mails
 * and Refused on its own thread while Send runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using Xunit;

namespace Data.Tests
{
    public class SendEmailTests
    {
        /// <summary>
        /// A plain SMTP listener on 127.0.0.1: keeps each accepted mail, refuses recipients whose
        /// address starts with "bad" and counts those refusals.
        /// </summary>
        private sealed class MailServer : System.IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, and Port reads the chosen one back after
            /// Start.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Mails = new List<string>();
            /// <summary>
            /// Counted once per refused RCPT line, not once per mail, so an address offered twice
            /// counts twice.
            /// </summary>
            public int Refused;

            public MailServer()
            {
                _listener.Start();
                // The thread is a background thread, so a server left running does not keep the
                // process alive. It serves one client at a time, each until QUIT or the end of the
                // stream.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public int Port
            {
                get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
            }

            public void Dispose()
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw SocketException,
                // which ends Serve.
                _listener.Stop();
            }

            private void Serve()
            {
                while (true)
                {
                    TcpClient accepted;
                    try
                    {
                        accepted = _listener.AcceptTcpClient();
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    using (var client = accepted)
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream))
                    using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string command = line.ToUpperInvariant();
                            if (command.StartsWith("RCPT") && command.Contains("<BAD"))
                            {
                                Refused++;
                                writer.WriteLine("550 no such user");
                            }
                            else if (command == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                var mail = new System.Text.StringBuilder();
                                // The mail is every line up to the lone "." that ends the data;
                                // the dot itself is not kept.
                                while ((line = reader.ReadLine()) != ".")
                                    mail.AppendLine(line);
                                lock (Mails)
                                    Mails.Add(mail.ToString());
                                writer.WriteLine("250 queued");
                            }
                            else if (command == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                            {
                                // Any other command, such as EHLO, MAIL FROM or an accepted RCPT,
                                // just gets 250.
                                writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
            }
        }

        // EmailAccountBLL keeps its accounts under the program folder: run as the program runs
        [Fact]
        public void EachCustomerGetsTheTemplateFilledInAndFailuresAreCounted()
        {
            ProgramHost.Run(SendToEachCustomer);
        }

        private static void SendToEachCustomer()
        {
            using (var server = new MailServer())
            {
            // The four records cover the cases: a normal one, one with no address, one the server
            // refuses, and another normal one after the failures.
            var task = new SendEmailTask
            {
                IntervalSeconds = 1,
                Template = new EmailTemplate { Subject = "Order " + SendEmailTask.GetParameterKey("订单号"), Content = "Dear " + SendEmailTask.GetParameterKey("买家名称") },
                Accounts = new[] { new EmailAccount { Host = "127.0.0.1", Prot = server.Port, Email = "shop@example.com", DisplayName = "Shop", Password = "p" } },
                Datas = new[]
                {
                    new SendEmailTask.Data { Email = "anna@example.com", Name = "Anna", OrderIds = "1001" },
                    new SendEmailTask.Data { Name = "No Mail", OrderIds = "1002" },
                    new SendEmailTask.Data { Email = "bad@example.com", Name = "Bad", OrderIds = "1003" },
                    new SendEmailTask.Data { Email = "ben@example.com", Name = "Ben", OrderIds = "1004" },
                },
            };
            var waits = 0;
            var completed = 0;

            // The callback receives the task and two flags, and the test only counts how often
            // each flag is set.
            new SendEmailBLL(task, 2).Send((t, isWait, isComplete) =>
            {
                if (isWait) waits++;
                if (isComplete) completed++;
            });

            // Only Anna's and Ben's mails arrive, in that order. The first has the order
            // placeholder filled with OrderIds "1001", and the second has the name placeholder
            // filled with "Ben".
            Assert.Equal(2, server.Mails.Count);
            Assert.Contains("Subject: Order 1001", server.Mails[0]);
            Assert.Contains("Dear Ben", server.Mails[1]);
            // Two refusals are expected although only one recipient starts with "bad", so the
            // expectation depends on that address reaching RCPT twice.
            Assert.Equal(2, server.Refused);
            // The record with no address and the refused one both end as Error. The counters still
            // tell them apart: one fail, one ignore and two successes, with all four positions
            // passed.
            Assert.Equal(new[] { SendStatus.Complete, SendStatus.Error, SendStatus.Error, SendStatus.Complete }, System.Array.ConvertAll(task.Datas, d => d.Status));
            Assert.Equal(2, task.SucceedCount);
            Assert.Equal(1, task.FailCount);
            Assert.Equal(1, task.IgnoreCount);
            Assert.Equal(4, task.Postion);
            // With one failed record, the task as a whole ends as Error, not Complete.
            Assert.Equal(SendStatus.Error, task.Status);
            // Four records at a one-second interval give two waits, and completion is reported
            // once.
            Assert.Equal(2, waits);
            Assert.Equal(1, completed);
            }
        }

        [Fact]
        public void AStoppedTaskIsPausedAndGoesOnWhereItStopped()
        {
            ProgramHost.Run(StopAndGoOn);
        }

        private static void StopAndGoOn()
        {
            using (var server = new MailServer())
            {
            var task = new SendEmailTask
            {
                IntervalSeconds = 1,
                Template = new EmailTemplate { Subject = "Hi", Content = "Hello" },
                Accounts = new[] { new EmailAccount { Host = "127.0.0.1", Prot = server.Port, Email = "shop@example.com", DisplayName = "Shop", Password = "p" } },
                Datas = new[] { new SendEmailTask.Data { Email = "a@example.com" }, new SendEmailTask.Data { Email = "b@example.com" } },
            };

            // Throwing from the callback at the first wait cancels the send. The exception comes
            // out of Send, and the task is left paused.
            Assert.Throws<System.OperationCanceledException>(() => new SendEmailBLL(task, 1).Send((t, isWait, isComplete) =>
            {
                if (isWait) throw new System.OperationCanceledException();
            }));
            Assert.Equal(SendStatus.Pause, task.Status);
            // Postion 1 means the first mail went out before the wait that was cancelled.
            Assert.Equal(1, task.Postion);

            // A new BLL on the same task goes on from Postion, and a null callback is accepted.
            // The total of two mails shows the first recipient was not mailed again.
            new SendEmailBLL(task, 1).Send(null);
            Assert.Equal(2, server.Mails.Count);
            Assert.Equal(SendStatus.Complete, task.Status);
            }
        }
    }
}
