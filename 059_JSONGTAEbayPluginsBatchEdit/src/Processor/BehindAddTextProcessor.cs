/*
 * Batch-edit text step that appends the argument to the end of each string value.
 */
using JSON.GTA.BatchEditBase;


namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    class BehindAddTextProcessor:TextProcessorByString
	{
		public BehindAddTextProcessor( bool isMultiline ) : base( isMultiline )
		{

		}

		#region Overrides of TextProcessorByString

		public override string Title
		{
			get
			{
				return lang.ProcessorBehindAddTextTitle;
			}
		}

        public override string DataTemplateKey
        {
            get { return "BehindAddTextProcessor"; }
        }
        /// <summary>
        /// A null value yields the argument alone; otherwise the two are concatenated. For example,
        /// "Blue shirt" plus " XL" gives "Blue shirt XL".
        /// </summary>
        protected override string Process( string value, string argument )
		{
			if ( value == null )
			{
				return argument;
			}
			else
			{
				return value + argument;
			}
		}

        #endregion
	}
}
