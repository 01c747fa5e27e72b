/*
 * Excute raises the static BeforeExcute event and then runs the overridable ExcuteStep. A thrown
 * exception becomes a false result, with its text kept in Message. AfterExcute is raised last with
 * the result. Both event-args classes carry the owning package from Own; CanFinish mirrors
 * IsExternalExecute and Result is the step outcome. Because the events and the counter are static,
 * every step instance reports to the same handlers, and indexes come from one process-wide
 * sequence.
 */
using System;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 安装步骤执行前：CanFinish 为真时（交给外部执行的步骤）安装包在执行前即可视为完成
    /// </summary>
    public class BeforeExcuteEventArgs : EventArgs
    {
        public BeforeExcuteEventArgs(object own, bool canFinish)
        {
            Own = own;
            CanFinish = canFinish;
        }

        public object Own { get; private set; }

        public bool CanFinish { get; private set; }
    }

    /// <summary>
    /// 安装步骤执行后，Result 为是否成功
    /// </summary>
    public class AfterExcuteEventArgs : EventArgs
    {
        public AfterExcuteEventArgs(object own, bool result)
        {
            Own = own;
            Result = result;
        }

        public object Own { get; private set; }

        public bool Result { get; private set; }
    }

    /// <summary>
    /// 安装步骤。Excute 先引发 BeforeExcute，再执行 ExcuteStep，最后引发 AfterExcute（所有步骤共用这些事件）
    /// </summary>
    public class BaseStep : IStep
    {
        /// <summary>
        /// Shared by all steps; Interlocked keeps indexes unique when steps are built on several
        /// threads.
        /// </summary>
        private static int _stepCount;
        private string _stepTitle;

        public static event EventHandler<BeforeExcuteEventArgs> BeforeExcute;

        public static event EventHandler<AfterExcuteEventArgs> AfterExcute;

        public static event EventHandler<StepTitleChangedEventArgs> StepTitleChanged;

        public BaseStep()
        {
            // The first step created gets 1 and the second gets 2; numbering runs on across every
            // collection in the process.
            StepIndex = System.Threading.Interlocked.Increment(ref _stepCount);
        }

        /// <summary>
        /// 步骤所属的安装包
        /// </summary>
        public object Own { get; set; }

        public int StepIndex { get; private set; }

        public string StepTitle
        {
            get { return _stepTitle; }
            set
            {
                _stepTitle = value;
                // Raised on every assignment, even when the title is unchanged.
                if (StepTitleChanged != null)
                    StepTitleChanged(this, new StepTitleChangedEventArgs(value));
            }
        }

        /// <summary>
        /// 失败的原因
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 主程序文件
        /// </summary>
        public string AppPath { get; set; }

        /// <summary>
        /// 是否交给外部执行（步骤执行前安装包即视为完成）
        /// </summary>
        public bool IsExternalExecute { get; set; }

        public void OnBeforeExcute(BeforeExcuteEventArgs eventArgs)
        {
            if (BeforeExcute != null)
                BeforeExcute(this, eventArgs);
        }

        public void OnAfterExcute(AfterExcuteEventArgs eventArgs)
        {
            if (AfterExcute != null)
                AfterExcute(this, eventArgs);
        }

        public bool Excute()
        {
            OnBeforeExcute(new BeforeExcuteEventArgs(Own, IsExternalExecute));
            bool result;
            try
            {
                // On a normal true or false return, whatever ExcuteStep put in Message stays; only
                // a thrown exception overwrites it.
                result = ExcuteStep();
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                result = false;
            }
            // Raised after failures too, so listeners always receive a result.
            OnAfterExcute(new AfterExcuteEventArgs(Own, result));
            return result;
        }

        /// <summary>
        /// 步骤的工作，返回是否成功
        /// </summary>
        protected virtual bool ExcuteStep()
        {
            return true;
        }
    }
}
