namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// One record the label print preview prints (PrintPreviewViewModel.Datas): the template's
    /// content controls show it, its section item lists bind paths under it (e.g. "Data.Items").
    /// Shown as the data's own text.
    /// </summary>
    class DataInfo
    {
        public DataInfo(object data)
        {
            Data = data;
        }

        public object Data { get; private set; }

        public override string ToString()
        {
            return Data == null ? string.Empty : Data.ToString();
        }
    }
}
