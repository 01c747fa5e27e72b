/*
 * Holds install steps in insertion order. Add with an owner tags the step with its package and
 * gives it the collection's AppPath when the step has none of its own.
 */
using System.Collections.ObjectModel;

namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 按加入顺序执行的安装步骤；每个步骤记下所属的安装包，未指定程序路径的步骤使用主程序路径
    /// </summary>
    public class StepCollection : Collection<IStep>
    {
        public StepCollection(string appPath)
        {
            AppPath = appPath;
        }

        public string AppPath { get; private set; }

        public void Add(IStep step, object own)
        {
            step.Own = own;
            if (string.IsNullOrEmpty(step.AppPath))
                step.AppPath = AppPath;
            Add(step);
        }
    }
}
