/*
 * Base for parameter objects of batch-edit processors: subclasses write themselves to text in
 * SerializeObject and restore themselves in DeserializeObject, and their setters call
 * OnPropertyChanged so bound views update.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA
{
    /// <summary>
    /// 批量编辑处理器的参数：能把自身保存为文本并由文本还原
    /// </summary>
    public abstract class ProcessorConvert : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 参数的属性改变时通知界面（批量编辑的参数对象由 setter 调用）
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public abstract String SerializeObject();

        public abstract void DeserializeObject(String Data);

        /// <summary>
        /// 参数对象（通常为匿名对象）的 Json 文本，供子类的 SerializeObject 使用
        /// </summary>
        protected String SerializeObject(Object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }
    }
}
