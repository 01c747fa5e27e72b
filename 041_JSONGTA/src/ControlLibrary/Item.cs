/*
 * An immutable text and value pair whose ToString returns Text, so list controls that display
 * items by ToString show the text while code reads Value.
 */
namespace JSON.GTA.ControlLibrary
{
    public class Item
    {
        public string Text
        {
            get;
            private set;
        }
        public string Value
        {
            get;
            private set;
        }
        public Item(string text, string value)
        {
            this.Text = text;
            this.Value = value;
        }
        public override string ToString()
        {
            return this.Text;
        }
    }
}
