/*
 * Base class for processors that rewrite a product's localized detail content, either for one
 * locale or for all of them. Subclasses supply the per-locale transformation. This class finds or
 * creates the entry for each locale and stores the transformed detail back on the product.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    abstract class DetailMarketingModuleMultilinguall<Arg> : ProcessorBase<KeyValuePair<AliProduct, string>, Arg>
    {
        public abstract override string Title { get; }
        protected abstract override Arg GetArgumentDefault();
        protected abstract List<ProductDetailNew> Convert(List<ProductDetailNew> value, long? productId, Arg argument);
        public virtual void Convert(List<DeTailLocale> values, Locale locale, long? productId, Arg argument)
        {
            // Passes the existing locale's WebDetail, or null when that locale has no entry yet,
            // so implementations of the abstract Convert must accept null.
            var cs = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, productId, argument);
            if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
            {
                var value = values.FirstOrDefault(o => o.LocaleType == locale);
                value.WebDetail = cs;
                return;
            }
            values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = cs });
        }
        protected KeyValuePair<AliProduct, string> Convert(KeyValuePair<AliProduct, string> value, Arg argument)
        {
            var val = value.Key;
            var values = val.DetailSourceList?.ToList();
            if (!values.IsEmptyAndGreaterThanZero()) values = new List<DeTailLocale>();
            foreach (var locale in System.Enum.GetValues(typeof(Locale)).OfType<Locale>().ToArray())
            {
                // A value of "-1" runs every Locale enum value. Any other value runs only the
                // locale whose name matches exactly and then stops. If nothing matches, the
                // details keep their content.
                if (value.Value == "-1") Convert(values, locale, val.ProductId, argument);
                else if (value.Value == locale.ToString())
                {
                    Convert(values, locale, val.ProductId, argument);
                    break;
                }
            }
            // The list is stored back as a new read-only collection even when no locale matched.
            val.DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>(values);
            return new KeyValuePair<AliProduct, string>(val, value.Value);
        }
    }
}
