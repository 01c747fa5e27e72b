/*
 * A TextBlock that shows the name taken from a DisplayAttribute, recomputed whenever DataContext
 * or For changes. An enum DataContext uses its own value name as the member to look up; any other
 * DataContext uses For. The name comes from a resource when ResourceType is set, otherwise from
 * GetName; with no match the text is empty. Format, when set, wraps the name before display.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public class Display : TextBlock
    {
        private string _text;

        private string _for;

        private string _fromat;

        public Display()
        {
            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshText();
        }

        private void RefreshText()
        {
            var dataContext = this.DataContext;
            if (dataContext != null)
            {
                DisplayAttribute displayAttribute;
                // For an enum value Red, the attribute on member Red is read and For is ignored.
                var @for = dataContext.GetType().IsEnum ? dataContext.ToString() : this.For;
                if (!string.IsNullOrEmpty(@for) && ReflectionHepler.TryGetCustomAttribute<DisplayAttribute>(dataContext.GetType(), @for, out displayAttribute))
                {
                    if (displayAttribute.ResourceType != null)
                    {
                        Text = ResourceHelper.GetValue<string>(displayAttribute.ResourceType, displayAttribute.Name);
                    }
                    else
                    {
                        Text = displayAttribute.GetName();
                    }
                    return;
                }
            }
            Text = string.Empty;
        }

        private void RefreshDisplayText()
        {
            if (string.IsNullOrEmpty(Format))
            {
                base.Text = Text;
            }
            else
            {
                // Format is a composite string: "{0}:" with the name Weight shows "Weight:".
                base.Text = string.Format(Format, Text);
            }
        }

        /// <summary>
        /// Hides TextBlock.Text: it stores the resolved name and pushes the formatted version to
        /// base.Text.
        /// </summary>
        protected new string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                RefreshDisplayText();
            }
        }

        public string For
        {
            get
            {
                return _for;
            }
            set
            {
                _for = value;
                this.RefreshText();
            }
        }

        public string Format
        {
            get
            {
                return _fromat;
            }
            set
            {
                _fromat = value;
                RefreshDisplayText();
            }
        }
    }
}
