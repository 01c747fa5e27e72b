namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// One changed exchange rate, listed for confirmation before the rates are saved.
    /// </summary>
    public class ReatEditRecords
    {
        public ReatEditRecords(string name, decimal oldRate, decimal newRate)
        {
            Name = name;
            OldRate = oldRate;
            NewRate = newRate;
        }

        /// <summary>
        /// The currency, e.g. "1美元(USD)".
        /// </summary>
        public string Name { get; private set; }

        public decimal OldRate { get; private set; }

        public decimal NewRate { get; private set; }
    }
}
