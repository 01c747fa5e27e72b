/*
 * Shows one email-sending task and lets the user choose a template and sending accounts in a
 * config panel that can be shown and collapsed. The window then queues the task on TaskEngine.
 * Send_Click checks the template, the accounts, the recipient addresses, the status and the task's
 * Error text, then previews the first message. After that, AddTask wraps the task in a GTATask
 * whose worker is the static Send method. Send drives SendEmailBLL and turns its callbacks into
 * task progress and messages, copying each message onto the SendEmailTask. The static ViewItem and
 * ExecuteItem take the task as object so they can serve as callbacks.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System.Threading;
using JSON.GTA.Exceptions;
using System.Windows.Controls;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SendEmailTaskView.xaml 的交互逻辑
    /// </summary>
    public partial class SendEmailTaskView : BaseWindow
    {
        /// <summary>
        /// The window is bound to the given task, and a null task is rejected before any UI is
        /// built.
        /// </summary>
        public SendEmailTaskView(SendEmailTask value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            InitializeComponent();
            this.DataContext = Value = value;
        }
        /// <summary>
        /// Builds a new task from the rows and parameters and opens the config panel at once.
        /// </summary>
        public SendEmailTaskView(SendEmailTask.Data[] items, EmailParameters parameters)
            : this(new SendEmailTask() { Datas = items, Parameters = parameters })
        {
            ShowConfig();
        }

        public SendEmailTask Value
        {
            get; private set;
        }

        private void TemplateSet_Click(object sender, RoutedEventArgs e)
        {
            EmailTemplateSet.ShowDialog(Value.Template, this);
        }

        private void AccountSet_Click(object sender, RoutedEventArgs e)
        {
            EmailAccountSet.ShowDialog(this);
        }

        private void HideConfig_Click(object sender, RoutedEventArgs e)
        {
            HideConfig();
        }

        /// <summary>
        /// The panel opens only while the task is still waiting. Stored accounts are matched by
        /// Guid against EmailAccountBLL's items, because the list can only select the instances it
        /// shows. A stored account with no match is left unselected.
        /// </summary>
        private void ShowConfig()
        {
            if (Value.Status == SendStatus.Wait)
            {
                if (Value.Template != null)
                {
                    configTemplate.SelectedItem = Value.Template;
                }
                else
                {
                    // When the task has no template yet, the first template in the list is
                    // preselected.
                    configTemplate.SelectedIndex = 0;
                }
                configAccount.UnselectAll();
                if (Value.Accounts != null)
                {
                    foreach (var account in Value.Accounts)
                    {
                        var auto = EmailAccountBLL.Instance.Items.FirstOrDefault(tmp => tmp.Guid == account.Guid);
                        if (auto != null)
                        {
                            configAccount.SelectedItems.Add(auto);
                        }
                    }
                }
                config.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.InvalidSendEmailTaskStatusForConfig);
            }
        }

        /// <summary>
        /// Writes the panel's choices back to the task. The panel collapses only when the task's
        /// Error text is blank, so an invalid setup keeps it open.
        /// </summary>
        private void HideConfig()
        {
            Value.Template = (EmailTemplate)configTemplate.SelectedItem;
            Value.Accounts = configAccount.SelectedItems.OfType<EmailAccount>().ToArray();
            var error = Value.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
            }
            else
            {
                config.Visibility = Visibility.Collapsed;
            }
        }

        private void config_Click(object sender, RoutedEventArgs e)
        {
            ShowConfig();
        }

        /// <summary>
        /// The checks run in a fixed order. A missing template or account shows a message and
        /// reopens the panel. Any row with an empty Email blocks sending. Null or empty Datas
        /// returns with no message.
        /// </summary>
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (Value.Template == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectTemplate);
                ShowConfig();
                return;

            }
            if (Value.Accounts == null || Value.Accounts.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectAccount);
                ShowConfig();
                return;
            }
            if (Value.Datas != null && Value.Datas.Any())
            {
                if (Value.Datas.Count(d => string.IsNullOrEmpty(d.Email)) > 0)
                {
                    MessageBoxHelper.ShowMessage("客户邮箱不能为空!");
                    return;
                }
            }
            else
            {
                return;
            }
            if (Value.Status == SendStatus.Wait || Value.Status == SendStatus.Pause)
            {
                var error = Value.Error;
                if (string.IsNullOrWhiteSpace(error))
                {
                    // The preview uses the first row and the display name of the first selected
                    // account.
                    var data = Value.Datas.First();
                    var email = Value.Accounts.First().DisplayName;
                    if (ConfirmSendEmail.ShowDialog(Value.GetSubject(data, email), Value.GetBody(data, email), this))
                    {
                        AddTask(Value);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.InvalidSendEmailTaskStatusForSend);
            }
        }

        public static void ExecuteItem(object arg)
        {
            AddTask((SendEmailTask)arg);
        }

        public static void ViewItem(object arg)
        {
            if (Application.Current.IsUIThread())
            {
                new SendEmailTaskView(arg as SendEmailTask).ShowDialog();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<object>(ViewItem), arg);
            }
        }

        public static void AddTask(SendEmailTask value)
        {
            // The task itself is handed to the GTATask, and OnTaskClick reads its first parameter
            // back as that task to reopen this view.
            TaskEngine.AddTask(new GTATask(value.TaskTitle, new Action<SendEmailTask, GTATask>(Send), true, true, value) { TaskClick = OnTaskClick });
        }

        /// <summary>
        /// Work starts only for a Wait or Pause task. A Sending task throws BaseException, and any
        /// other status returns without doing anything.
        /// </summary>
        private static void Send(SendEmailTask value, GTATask task)
        {
            if (value.Status == SendStatus.Wait || value.Status == SendStatus.Pause)
            {
                var bll = new SendEmailBLL(value, 3);
                // Total is the number of rows, so PercentProgress counts rows rather than percent.
                // It is set to Postion after each step and to Total on completion.
                task.Total = (uint)value.Datas.Length;
                task.PercentProgress = 0;
                value.Message = task.Message;
                bll.Send((data, isWait, isComplete) =>
                {
                    if (isComplete)
                    {
                        task.PercentProgress = task.Total;
                        if (data.FailCount == 0)
                        {
                            task.Message = data.Message = lang.SendEmailTaskCompleteMessage;
                        }
                        else
                        {
                            task.Message = data.Message = string.Format(lang.SendEmailTaskCompleteAndErrorMessageFormat,
                                data.Datas.Length,
                                data.SucceedCount,
                                data.FailCount,
                                data.IgnoreCount);
                        }
                        return;
                    }
                    else if (isWait)
                    {
                        // This counts down to zero inclusive. With IntervalSeconds 5 it shows 5,
                        // 4, 3, 2, 1, 0, which is six messages and about six seconds of sleep,
                        // calling CheckIsPause after each second.
                        for (int i = data.IntervalSeconds; i >= 0; i--)
                        {
                            task.Message = data.Message = string.Format(lang.SendEmailTaskWaittingMessageFormat,
                                i,
                                data.Datas.Length,
                                data.SucceedCount,
                                data.FailCount,
                                data.IgnoreCount);
                            Thread.Sleep(1000);
                            task.CheckIsPause();
                        }
                        task.CheckIsPause();
                    }
                    // Reached after a wait or for an ordinary step, and reports the current
                    // position and counts.
                    task.Message = data.Message = string.Format(lang.SendEmailTaskMessageFormat,
                        data.Postion,
                        data.Datas.Length,
                        data.SucceedCount,
                        data.FailCount,
                        data.IgnoreCount);
                    task.PercentProgress = (uint)data.Postion;
                });
            }
            else if (value.Status == SendStatus.Sending)
            {
                throw new BaseException(lang.InvalidSendEmailTaskStatusForSend);
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private static void OnTaskClick(GTATask task, params object[] paras)
        {
            // paras[0] is expected to be the SendEmailTask supplied in AddTask.
            ViewItem(paras[0]);
        }

        private void CheckBoxAll_Click(object sender, RoutedEventArgs e)
        {
            configAccount.SelectAll();
        }

        /// <summary>
        /// Inverts the selection item by item: selected accounts become unselected and the rest
        /// become selected.
        /// </summary>
        private void CheckBoxReverse_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in configAccount.Items)
            {
                if (configAccount.SelectedItems.Contains(item))
                {
                    configAccount.SelectedItems.Remove(item);
                }
                else
                {
                    configAccount.SelectedItems.Add(item);
                }
            }
        }
    }
}
