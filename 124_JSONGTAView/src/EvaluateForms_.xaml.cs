/*
 * Handles a rating form for a sales contact. Star buttons set `Grade` to an even value from 2 to
 * 10, taken from each button's Tag. `Switch` lights one star per 2 points. Check boxes add or
 * remove their text in `Lists`. Submitting runs `Save` through `ThreadProxy.Execute`, and
 * `Savecallback` reports the outcome and resets the grade. `EvaluateFormsViewModels` is both the
 * DataContext and the state that every handler reads and writes. It starts with a grade of 10 and
 * the sales name and id of the online account.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace JSON.GTA.View
{
    /// <summary>
    /// EvaluateForms.xaml 的交互逻辑
    /// </summary>
    public partial class EvaluateForms : BaseWindow
    {
        /// <summary>
        /// The constructor assigns one instance to both this field and `DataContext`, so bindings
        /// and handlers share the same state.
        /// </summary>
        public EvaluateFormsViewModels viewModels;
        public EvaluateForms()
        {
            InitializeComponent();
            this.DataContext = viewModels = new EvaluateFormsViewModels();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both properties raise `PropertyChanged` before `Save` starts, so bound elements can
            // react first.
            viewModels.IsWaiting = true;
            viewModels.WaitMessage = "正在提交,请稍等.....";
            ThreadProxy.Execute(viewModels.Save, Savecallback);
        }


        private void Savecallback(ThreadProxyCallbackResult obj)
        {
            // Cleared on both the error path and the success path.
            viewModels.IsWaiting = false;
            if (obj.HasError)
            {
                // On error, `SalesGrade` and `Lists` are left as they were, so the same data can
                // be submitted again.
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("提交成功");
            // These properties change inside the existing `SalesGrade` object, so no `SalesGrade`
            // change event is raised here. `Lists` is not touched.
            viewModels.SalesGrade.Grade = 10;
            viewModels.SalesGrade.Comment = string.Empty;
            viewModels.SalesGrade.Label = string.Empty;
            // Keeps the stars in step with the reset grade: "10" lights all five.
            Switch("10");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The Tag holds the grade as text. A button whose Tag is "6" sets `Grade` to 6, and
            // `Switch` lights buttons 1 to 3. A Tag that is not numeric makes `Convert.ToInt32`
            // throw.
            string index = (sender as Button).Tag.ToString();
            viewModels.SalesGrade.Grade = Convert.ToInt32(index);
            Switch(index);
        }

        private void Switch(string index)
        {
            // Lit stars equal the grade divided by 2. Any string other than these five cases
            // changes no icon. `FindResource` throws if a key is not found.
            switch (index)
            {
                case "2":
                    Button1.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button2.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button3.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button4.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button5.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    break;
                case "4":
                    Button1.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button2.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button3.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button4.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button5.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    break;
                case "6":
                    Button1.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button2.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button3.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button4.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    Button5.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    break;
                case "8":
                    Button1.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button2.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button3.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button4.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button5.Icon = (ImageSource)FindResource("Images_Button_NoneStarLevelImage");
                    break;
                case "10":
                    Button1.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button2.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button3.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button4.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    Button5.Icon = (ImageSource)FindResource("Images_Button_StarLevelImage");
                    break;

            }

        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // Toggles by text value: text already present is removed, otherwise it is added.
            // Repeated clicks therefore never leave duplicates. Check boxes with the same text
            // share one entry.
            var have = viewModels.Lists.FirstOrDefault(o => o == check.Content.ToString());
            if (have == null)
                viewModels.Lists.Add(check.Content.ToString());
            else
                viewModels.Lists.Remove(check.Content.ToString());
        }

        private void Button_Click_1(object sender, KeyEventArgs e)
        {

        }
    }
    public class EvaluateFormsViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Obtained once in the constructor and reused by every `Save`.
        /// </summary>
        private API.Contract.MemberClient memberClient;
        public EvaluateFormsViewModels()
        {
            SalesGrade = new API.Contract.GTASalesGrade();
            // This starting value matches the full five stars that `Savecallback` restores after a
            // successful submit.
            SalesGrade.Grade = 10;
            memberClient = ApiClient.GetMemberClient();
            // `AppContext.OnlineAccount` is read directly, so it must be set before this view
            // model is created.
            SalesGrade.SalesName = AppContext.OnlineAccount.SalesName;
            SalesGrade.SalesID = AppContext.OnlineAccount.SalesId;
            Lists = new List<string>();
        }

        public List<string> Lists { get; set; }


        /// <summary>
        /// Keeps the delegate field out of binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        private API.Contract.GTASalesGrade _salesGrade;
        /// <summary>
        /// Setters raise `PropertyChanged` only when the value differs. For `SalesGrade` that is a
        /// reference comparison, so editing its members raises nothing here.
        /// </summary>
        public API.Contract.GTASalesGrade SalesGrade
        {
            get { return _salesGrade; }
            set
            {
                var temp = this._salesGrade;
                if (temp != value)
                {
                    this._salesGrade = value;
                    OnPropertyChanged("SalesGrade");
                }
            }
        }
        private bool _isWaiting;
        /// <summary>
        /// 正在等待
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                var temp = this._isWaiting;
                if (temp != value)
                {
                    this._isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        /// <summary>
        /// 等待信息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                var temp = this._waitMessage;
                // Strings are compared by value, so assigning equal text raises no event.
                if (temp != value)
                {
                    this._waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// When the `Lists` check passes, the labels are joined with commas: ["a","b"] becomes
        /// "a,b". Otherwise `Label` keeps its current value. Exceptions from the client are not
        /// caught here and reach `Savecallback` through `ThreadProxy`.
        /// </summary>
        public void Save()
        {
            if (Lists.IsEmptyAndGreaterThanZero())
                SalesGrade.Label = string.Join(",", Lists);
            memberClient.SaveGTASalesGrade(SalesGrade);

        }
    }
}
