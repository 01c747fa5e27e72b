namespace JSON.GTA.Logistics.LorvaTia
{
    /// <summary>
    /// 名称与值：物品类型、语言、付款方式的 Name 为发送的值；标签类型的 Value 为发送的值
    /// </summary>
    public class MyType
    {
        public MyType(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
