using System;

namespace JSON.GTA
{
    /// <summary>
    /// 批量编辑处理器的参数：能把自身保存为文本并由文本还原
    /// </summary>
    public abstract class ProcessorConvert
    {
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
