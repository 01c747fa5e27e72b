namespace JSON.GTA.ControlLibrary.BatchEdit
{
    /// <summary>
    /// Edit item that keeps the original value in Source and the edited value in Target, so Reset
    /// can restore and Alter can apply.
    /// </summary>
    public interface IEditItem<T>
    {
        /// <summary>
        /// 项目标识
        /// </summary>
        string Identity { get; }

        /// <summary>
        /// 项目原始数据
        /// </summary>
        T Source { get; }

        /// <summary>
        /// 项目目标数据
        /// </summary>
        T Target { get; set; }

        /// <summary>
        /// 重置
        /// </summary>
        void Reset();

        /// <summary>
        /// 修改项目数据
        /// </summary>
        void Alter();
    }
    /// <summary>
    /// Replace (4) overwrites the value instead of combining it; the numeric values are explicit so
    /// stored choices keep their meaning.
    /// </summary>
    public enum CalculateMode
    {
        Add = 0,
        Subtract = 1,
        Multiply = 2,
        Divide = 3,
        Replace = 4,
    }
}
