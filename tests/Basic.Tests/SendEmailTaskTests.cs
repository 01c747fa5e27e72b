/*
 * Checks SendEmailTask. Braced keys in a template are filled from a customer's data, and
 * AllParameters lists only single flags. Validation messages and the title of a task are checked,
 * as is a paused task surviving XML serialization with its position, parameters and data.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.Entity;
using Xunit;

namespace Basic.Tests
{
    public class SendEmailTaskTests
    {
        /// <summary>
        /// A complete task for the AliOrder parameter set: one customer, one template using braced
        /// keys in subject and body, and one sending account.
        /// </summary>
        private static SendEmailTask NewTask()
        {
            return new SendEmailTask
            {
                Datas = new[]
                {
                    new SendEmailTask.Data { Email = "buyer@mail.test", Name = "Tom", OrderIds = "1001,1002", TrackingNumber = "LP001", LogisticsCompany = "China Post" },
                },
                Parameters = EmailParameters.AliOrder,
                Template = new EmailTemplate { Name = "发货通知", Subject = "Hi {买家名称}", Content = "订单 {订单号} 已由 {物流公司} 发出，运单 {运单号}。{国家}{落款}" },
                Accounts = new[] { new EmailAccount { Host = "smtp.mail.test", Email = "seller@mail.test", DisplayName = "Shop" } },
            };
        }

        [Fact]
        public void BodyAndSubjectTakeTheCustomersValues()
        {
            var task = NewTask();
            var data = task.Datas[0];

            Assert.Equal("Hi Tom", task.GetSubject(data, "Shop"));
            // Each key takes the customer's field, {国家} gives nothing for a customer without a
            // country, and {落款} takes the signature passed in, Shop.
            Assert.Equal("订单 1001,1002 已由 China Post 发出，运单 LP001。Shop", task.GetBody(data, "Shop"));
        }

        [Fact]
        public void ParametersAreSingleFlagsWithBracedKeys()
        {
            Assert.Contains(EmailParameters.UserName, SendEmailTask.AllParameters);
            // All and AliOrder are combinations, so they are left out; the list holds 20 single
            // flags.
            Assert.DoesNotContain(EmailParameters.All, SendEmailTask.AllParameters);
            Assert.DoesNotContain(EmailParameters.AliOrder, SendEmailTask.AllParameters);
            Assert.Equal(20, SendEmailTask.AllParameters.Count);
            Assert.Equal("{买家名称}", SendEmailTask.GetParameterKey("买家名称"));
            // GetParameterKey wraps a name in braces and refuses an empty one with
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => SendEmailTask.GetParameterKey(""));
        }

        [Fact]
        public void ATaskWithoutTemplateOrAccountsSaysSo()
        {
            var task = new SendEmailTask { Datas = NewTask().Datas };
            // With neither a template nor accounts, Error holds both messages, while a complete
            // task gives an empty string. A new task waits, and its title counts the customers.
            Assert.Contains("请选择邮件模板", task.Error);
            Assert.Contains("请选择发信邮箱", task.Error);
            Assert.Equal(string.Empty, NewTask().Error);
            Assert.Equal(SendStatus.Wait, task.Status);
            Assert.Equal("发送邮件（1 位客户）", task.TaskTitle);
        }

        [Fact]
        public void AnUnfinishedTaskSurvivesItsXmlFile()
        {
            var task = NewTask();
            task.Status = SendStatus.Pause;
            // Status and Postion are set away from their defaults so the round trip shows that
            // both are written and read.
            task.Postion = 1;
            var serializer = new XmlSerializer(typeof(SendEmailTask));
            var writer = new StringWriter();
            serializer.Serialize(writer, task);

            var read = (SendEmailTask)serializer.Deserialize(new StringReader(writer.ToString()));

            // The Guid is read back from the XML rather than generated anew.
            Assert.Equal(task.Guid, read.Guid);
            Assert.Equal(SendStatus.Pause, read.Status);
            Assert.Equal(1, read.Postion);
            Assert.Equal(EmailParameters.AliOrder, read.Parameters);
            Assert.Equal("LP001", read.Datas[0].TrackingNumber);
            Assert.Equal("Hi Tom", read.GetSubject(read.Datas[0], "Shop"));
        }
    }
}
