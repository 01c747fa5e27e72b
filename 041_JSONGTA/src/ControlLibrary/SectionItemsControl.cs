using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// A section of a label print template that repeats for each item of a list: its first block
    /// is the row's template; each item of ItemsSource gets a copy of it with the item as data
    /// context. The preview binds ItemsSource to the record by ItemsSourcePath.
    /// </summary>
    public class SectionItemsControl : Section
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(SectionItemsControl), new PropertyMetadata(null, (d, e) => ((SectionItemsControl)d).Generate()));

        private string _template;

        /// <summary>
        /// The path of the list in the printed record.
        /// </summary>
        public string ItemsSourcePath { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private void Generate()
        {
            if (_template == null)
            {
                Block first = Blocks.FirstBlock;
                if (first == null)
                {
                    return;
                }
                _template = XamlWriter.Save(first);
            }
            Blocks.Clear();
            foreach (object item in (ItemsSource ?? new object[0]).Cast<object>())
            {
                using (var reader = XmlReader.Create(new StringReader(_template)))
                {
                    var block = (Block)XamlReader.Load(reader);
                    block.DataContext = item;
                    Blocks.Add(block);
                }
            }
        }
    }
}
