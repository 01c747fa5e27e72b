/*
 * Translates the string properties of ITranslate objects in place through the TranslateHelper
 * plugin service. Reflection picks the readable, writable properties that carry
 * TranslateAbleAttribute and gives each a numeric tag. The tags nest into child objects and
 * generic lists, and the public Translate caches this metadata per type GUID. The second Translate
 * flattens the object into a tag-to-text dictionary. It sends all plain-text entries as one
 * newline-joined request and each HTML entry as its own request, then matches the results back to
 * their tags by order. Finally the same tags are walked again to write the translated text into
 * the properties, and values with no translation stay as they were.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;
using System.Text;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using JSON.GTA.ComponentModel;
namespace JSON.GTA.Plugins.Translate
{
    public static class TranslateExtent
    {
        /// <summary>
        /// Splits multi-line values into separate entries; only the platform newline is a
        /// separator, so text that uses another line-break form stays one entry.
        /// </summary>
        static string[] newlineSplit = new string[] { System.Environment.NewLine };
        /// <summary>
        /// Cache of reflected property metadata keyed by Type.GUID; it is filled on the first
        /// Translate of a type and never cleared, so later calls skip reflection.
        /// </summary>
        static  Dictionary<Guid, IList<TranslateProperty>> translateProperties=new Dictionary<Guid,IList<TranslateProperty>>();
        #region translate
        /// <summary>
        /// Flattens an object's tagged properties into a dictionary from tag to source text. endTag
        /// is the list position of the item being read and is appended as "-index"; multi-line
        /// values add a "-line" suffix and HTML values an "HTML" prefix. For example, tag "2" on
        /// list item 0 with three lines yields "2-0-0", "2-0-1" and "2-0-2". Returns null when
        /// there are no properties, and keys must be unique because entries are added with Add.
        /// </summary>
        private static Dictionary<string, string> GetTranslateText(ITranslate translate, IList<TranslateProperty> translateProps, string endTag = null)
        {
            if (translateProps == null || translateProps.Count <= 0) return null;
            Dictionary<string, string> translatedTagTexts = new Dictionary<string, string>();
            foreach (TranslateProperty tp in translateProps)
            {
                object value = tp.Property.GetValue(translate, null);
                // Null values produce no entry, so the property keeps its value when results are
                // written back.
                if (value == null) continue;
                if (tp.PropType == TranslatePropertyType.StringProp)
                {
                    // Whitespace-only strings are skipped too, but a non-blank value is kept with
                    // its surrounding whitespace.
                    if (string.IsNullOrEmpty(value.ToString().Trim())) continue;
                    if (tp.IsHtml)
                    {
                        string translateTag = tp.TranslateTag + (string.IsNullOrEmpty(endTag) ? "" : "-" + endTag);
                        // HTML values stay whole and get an "HTML" key prefix, which is how
                        // GetPlaintext and GetHtmlText tell the two kinds apart.
                        translatedTagTexts.Add("HTML" + translateTag, value.ToString());
                    }
                    else
                    {
                        // The split drops blank lines, so line indexes count only non-empty lines.
                        string[] valueArray = value.ToString().Split(newlineSplit, StringSplitOptions.RemoveEmptyEntries);
                        // A single line keeps the bare tag, which is the key GetTextByTag looks up
                        // on write-back.
                        if (valueArray.Length == 1)
                        {
                            string translateTag = tp.TranslateTag + (string.IsNullOrEmpty(endTag) ? "" : "-" + endTag);
                            translatedTagTexts.Add(translateTag, valueArray[0].ToString());
                        }
                        else
                        {
                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                string translateTag = tp.TranslateTag + (string.IsNullOrEmpty(endTag) ? "" : "-" + endTag) + "-" + i.ToString();
                                translatedTagTexts.Add(translateTag, valueArray[i].ToString());
                            }
                        }
                    }
                }
                else
                {
                    if (tp.PropType == TranslatePropertyType.ObjectProp)
                    {
                        // Child keys already carry the parent's tag as a prefix from
                        // GetTranslateProperties, so they are merged directly; no end tag is
                        // passed down here.
                        Dictionary<string, string> childContent = GetTranslateText(value as ITranslate, tp.ChildProperties);
                        foreach (KeyValuePair<string, string> kvp in childContent)
                        {
                            translatedTagTexts.Add(kvp.Key, kvp.Value);
                        }
                        continue;
                    }
                    if (tp.PropType == TranslatePropertyType.ArrayProp)
                    {
                        System.Collections.IEnumerable listContent = value as System.Collections.IEnumerable;
                        int listIndex = 0;
                        // Each item gets its position as end tag; null items still advance
                        // listIndex so indexes match positions in the collection, as
                        // SetTranslatedProperties expects.
                        foreach (object listItem in listContent)
                        {
                            if (listItem != null)
                            {
                                Dictionary<string, string> childContent = GetTranslateText(listItem as ITranslate, tp.ChildProperties, listIndex.ToString());
                                foreach (KeyValuePair<string, string> kvp in childContent)
                                {
                                    translatedTagTexts.Add(kvp.Key, kvp.Value);
                                }
                            }
                            listIndex++;
                        }
                    }
                }
            }
            return translatedTagTexts;
        }

        /// <summary>
        /// Writes translated texts back into the object in place, walking the same property tree
        /// with the same tag and end-tag rules as GetTranslateText so the keys line up. Only texts
        /// that are found and non-empty are set; every other property keeps its current value.
        /// </summary>
        private static void SetTranslatedProperties(ITranslate translate, Dictionary<string, string> translatedTexts, IList<TranslateProperty> properties, string endTag = null)
        {
            foreach (TranslateProperty p in properties)
            {
                if (p.PropType == TranslatePropertyType.StringProp)
                {
                    string tag = p.TranslateTag + (string.IsNullOrEmpty(endTag) ? "" : "-" + endTag);
                    string text = GetTextByTag(translatedTexts, tag, p.IsHtml);
                    if (!string.IsNullOrEmpty(text))
                    {
                        p.Property.SetValue(translate, text, null);
                    }
                }
                else if (p.PropType == TranslatePropertyType.ObjectProp)
                {
                    // Child objects are read from the current instance and updated in place; the
                    // parent's setter is not called.
                    object childValue = p.Property.GetValue(translate, null);
                    SetTranslatedProperties(childValue as ITranslate, translatedTexts, p.ChildProperties);
                }
                else if (p.PropType == TranslatePropertyType.ArrayProp)
                {
                    object itemValue = p.Property.GetValue(translate, null);
                    System.Collections.IEnumerable listContent = itemValue as System.Collections.IEnumerable;
                    int listIndex = 0;
                    foreach (object listItem in listContent)
                    {
                        if (listItem != null)
                        {
                            // Null items are skipped but still counted, matching the indexes used
                            // when the keys were built.
                            SetTranslatedProperties(listItem as ITranslate, translatedTexts, p.ChildProperties, listIndex.ToString());
                        }
                        listIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the "HTML" prefix for HTML properties and returns null when no translation exists
        /// for the tag. The catch only rethrows, so exceptions reach the caller unchanged.
        /// </summary>
        private static string GetTextByTag(Dictionary<string, string> translatedText, string tag, bool isHtml)
        {
            try
            {
                if (isHtml)
                {
                    tag = "HTML" + tag;
                }
                if (translatedText.ContainsKey(tag))
                {
                    return translatedText[tag];
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region translateProperty
        /// <summary>
        /// Metadata comes from the runtime type of the instance, not from its declared type.
        /// </summary>
        public static IList<TranslateProperty> GetTranslateProperties(this ITranslate translate)
        {
            return GetTranslateProperties(translate.GetType());
        }
        /// <summary>
        /// Reflects the properties marked TranslateAble and sorts them into string, object and list
        /// kinds. Each tag is the property's position in the array GetProperties returns, so tags
        /// depend on that order. Child tags are prefixed with the parent tag: a child at index 1
        /// under a parent at index 3 becomes "31".
        /// </summary>
        private static IList<TranslateProperty> GetTranslateProperties(Type translate)
        {
            PropertyInfo[] pis = translate.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance|BindingFlags.SetProperty|BindingFlags.SetField);
            IList<TranslateProperty> translateProps = new List<TranslateProperty>();
            for (int i = 0; i < pis.Length; i++)
            {
                // A property needs both getter and setter, because its value is read before
                // translation and written after.
                if (!pis[i].CanWrite || !pis[i].CanRead)
                {
                    continue;
                }
                object[] attributes = pis[i].GetCustomAttributes(typeof(TranslateAbleAttribute), false);
                if (attributes == null || attributes.Length <= 0) continue;
                TranslateProperty property = new TranslateProperty();
                // The index is counted before filtering, so the tags of kept properties can skip
                // numbers.
                property.TranslateTag = i.ToString();
                property.Property = pis[i];
                property.IsHtml = (attributes[0] as TranslateAbleAttribute).IsHtml;
                if (pis[i].PropertyType == typeof(string))
                {
                    property.PropType = TranslatePropertyType.StringProp;
                }
                else if (pis[i].PropertyType.IsSubclassOf(typeof(ITranslate)))
                {
                    property.PropType = TranslatePropertyType.ObjectProp;
                    property.ChildProperties = GetTranslateProperties(pis[i].PropertyType);
                    for (int j = 0; j < property.ChildProperties.Count; j++)
                    {
                        property.ChildProperties[j].TranslateTag = property.TranslateTag.ToString() + property.ChildProperties[j].TranslateTag;
                    }
                }
                else if (!pis[i].PropertyType.IsArray)
                {
                    // Non-string types that are not IEnumerable are dropped by the continue below;
                    // the rest are treated as lists.
                    if (pis[i].PropertyType.GetInterface("IEnumerable") != null)
                    {
                        property.PropType = TranslatePropertyType.ArrayProp;
                        #region 泛型支持
                        // Only generic collections whose first type argument implements ITranslate
                        // get child metadata; any other enumerable is discarded by setting
                        // property to null.
                        if (pis[i].PropertyType.IsGenericType)
                        {
                            Type[] pTypes = pis[i].PropertyType.GetGenericArguments();
                            if (pTypes.Length > 0)
                            {
                                if (pTypes[0].GetInterface("ITranslate") != null)
                                {
                                    property.ChildProperties = GetTranslateProperties(pTypes[0]);
                                    for (int j = 0; j < property.ChildProperties.Count; j++)
                                    {
                                        property.ChildProperties[j].TranslateTag = property.TranslateTag.ToString() + property.ChildProperties[j].TranslateTag;
                                    }
                                }
                                else
                                {
                                    property = null;
                                }
                            }
                            else
                            {
                                property = null;
                            }
                        }
                        else
                        {
                            property = null;
                        }
                        #endregion
                    }
                    else
                    {
                        continue;
                    }
                }
                // A null property marks a rejected collection and is not added.
                if(property!=null)
                {
                    translateProps.Add(property);
                }
            }
            return translateProps;
        }
        #endregion

        #region 辅助代码

        /// <summary>
        /// Returns the same instance, translated in place, or unchanged when the helper's plugin
        /// check fails or no translate plugin is present after composition.
        /// </summary>
        public static ITranslate Translate(this ITranslate translate, string fromLanguage, string toLanguage)
        {
            var helper = TranslateHelper.EnsureInstance();
            if (!helper.CheckPlugin(false, true, true))
            {
                return translate;
            }
            // Parts are composed before TranslatePlugins is read, so the count below reflects the
            // composed plugins.
            helper.ComposeParts();
            if (helper.TranslatePlugins != null && helper.TranslatePlugins.Count > 0)
            {

                IList<TranslateProperty> props = null;
                // Metadata is looked up by the type's GUID and reflected only on the first call
                // for that type.
                if (translateProperties.ContainsKey(translate.GetType().GUID))
                {
                    props = translateProperties[translate.GetType().GUID];
                }
                else
                {
                    props = translate.GetTranslateProperties();
                    translateProperties.Add(translate.GetType().GUID, props);
                }
                return translate.Translate(props, fromLanguage, toLanguage);
            }
            else
            {
                return translate;
            }
        }
        /// <summary>
        /// Joins every non-HTML value into one request, each followed by a newline, so all plain
        /// text goes to the service in a single call; returns an empty string when there are none.
        /// </summary>
        private static string GetPlaintext(Dictionary<string, string> willTranslateText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kvp in willTranslateText)
            {
                if (!kvp.Key.StartsWith("HTML"))
                {
                    sb.Append(kvp.Value).Append(Environment.NewLine);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Gives translated lines to the non-HTML keys in dictionary enumeration order, the same
        /// loop order GetPlaintext used to build the request. The translation must yield at least
        /// one non-empty line per key, in the same order.
        /// </summary>
        private static void SetPlantText(string[] translatedTexts, Dictionary<string, string> willtranslatedText, ref Dictionary<string, string> resultDic)
        {
            int index = 0;
            foreach (string key in willtranslatedText.Keys)
            {
                if (!key.StartsWith("HTML"))
                {
                    resultDic.Add(key, translatedTexts[index]);
                    index++;
                }
            }
        }

        /// <summary>
        /// Collects HTML values in dictionary enumeration order, the order SetHtmlText later relies
        /// on; the catch only rethrows.
        /// </summary>
        private static string[] GetHtmlText(Dictionary<string, string> willTranslateText)
        {
            List<string> htmlList = new List<string>();
            string[] retArray;
            try
            {
                foreach (KeyValuePair<string, string> kvp in willTranslateText)
                {
                    if (kvp.Key.StartsWith("HTML"))
                    {
                        htmlList.Add(kvp.Value);
                    }

                }
                retArray = htmlList.ToArray();
            }
            catch
            {
                throw;
            }
            return retArray;
        }
        /// <summary>
        /// Pairs each translated HTML string with the HTML keys in the same enumeration order
        /// GetHtmlText used.
        /// </summary>
        private static void SetHtmlText(string[] translatedHtml, Dictionary<string, string> willTranslateText, ref Dictionary<string, string> resultDic)
        {
            int index = 0;
            foreach (string key in willTranslateText.Keys)
            {
                if (key.StartsWith("HTML"))
                {
                    resultDic.Add(key, translatedHtml[index]);
                    index++;
                }
            }
        }
        #endregion
        /// <summary>
        /// Runs the full pass for one object with precomputed metadata: flatten it, translate the
        /// plain text once, translate each HTML value separately, then write back.
        /// </summary>
        public static ITranslate Translate(this ITranslate translate, IList<TranslateProperty> tProps, string fromLanguage, string toLanguage)
        {
            Dictionary<string, string> willTranslateText = GetTranslateText(translate, tProps);

            string sourcePlaintext = GetPlaintext(willTranslateText);
            Dictionary<string, string> translateText = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sourcePlaintext))
            {
                // All plain-text lines go to the service in one call as ContentType.Text.
                string translatedPlaintext = TranslateHelper.EnsureInstance().Translate(fromLanguage, toLanguage, sourcePlaintext, ContentType.Text);
                // The literal characters backslash-r-backslash-n in the result become real
                // newlines before the split, so escaped line breaks also separate entries; empty
                // lines are then dropped.
                translatedPlaintext = translatedPlaintext.Replace("\\r\\n", Environment.NewLine);
                string[] plains = translatedPlaintext.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                SetPlantText(plains, willTranslateText, ref translateText);
            }

            string[] sourceHtmls = GetHtmlText(willTranslateText);
            if (sourceHtmls.Length > 0)

            {
                string[] translatedHtmls = new string[sourceHtmls.Length];
                for (int i = 0; i < sourceHtmls.Length; i++)
                {
                    // Each HTML value is its own call with ContentType.Html, so markup is never
                    // split by line.
                    translatedHtmls[i] = TranslateHelper.EnsureInstance().Translate(fromLanguage, toLanguage, sourceHtmls[i], ContentType.Html);
                }
                SetHtmlText(translatedHtmls, willTranslateText, ref translateText);
            }
            // Write-back runs only when there was source text; properties whose keys are missing
            // from translateText keep their values.
            if (willTranslateText.Count > 0)
            {
                SetTranslatedProperties(translate, translateText, tProps);
            }
            return translate;
        }

    }
}
