/*
 * Base for generated templates. Render stores the model and runs the subclass's Execute, which
 * appends output through the Write helpers into one shared StringBuilder; Render then returns the
 * buffered text.
 */
namespace JSON.Libraries.ExcelTemplate.Engine
{
    using System.Text;
    using JSON.Libraries.ExcelTemplate.Engine.Infrastructure;

    public abstract class TemplateBase
    {
        /// <summary>
        /// Never cleared, so rendering twice on one instance returns the first output followed by
        /// the second.
        /// </summary>
        private readonly StringBuilder _buffer = new StringBuilder();

        public abstract void Execute();
        public virtual object Model { get; set; }

        public virtual string Render(object model)
        {
            Model = model;
            Execute();
            return _buffer.ToString();
        }

        protected void Write(string value)
        {
            _buffer.Append(value);
        }

        protected void Write(object value)
        {
            // StringBuilder.Append(object) writes value.ToString(), and a null value appends
            // nothing.
            _buffer.Append(value);
        }

        protected void WriteLiteral(string value)
        {
            _buffer.Append(value);
        }

        /// <summary>
        /// Writes the outer prefix, then each value's prefix and, if the value is not null, the
        /// value itself, then the suffix. The attribute name itself is never written. Example:
        /// prefix ' class="', one value with prefix "" and value "a", and suffix '"' give '
        /// class="a"'.
        /// </summary>
        protected void WriteAttribute(string attribute, PositionTagged<string> prefix, PositionTagged<string> suffix, params AttributeValue[] values)
        {
            _buffer.Append(prefix.Value);

            if (values != null)
            {
                foreach (var value in values)
                {
                    _buffer.Append(value.Prefix.Value);

                    var v = value.Value.Value;
                    if (v != null)
                    {
                        _buffer.Append(v);
                    }
                }
            }

            _buffer.Append(suffix.Value);
        }
    }
}
