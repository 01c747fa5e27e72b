/*
 * Shared base for processors that edit a subject stored as per-locale text. The pair's Key holds
 * one CommonModel per locale, and its Value names the target locale, with "-1" meaning every
 * locale. Subclasses supply the single-string ConvertString, and their Process calls the pair
 * overload, which applies it to the chosen entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    abstract class SubjectMultilingual<Arg> : ProcessorBase<KeyValuePair<ReadOnlyCollection<CommonModel>, string>, Arg>
    {
        public override abstract string Title { get; }

        protected abstract override Arg GetArgumentDefault();

        protected abstract override KeyValuePair<ReadOnlyCollection<CommonModel>, string> Process(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, Arg argument);

        protected abstract string ConvertString(string value, Arg argument);

        protected KeyValuePair<ReadOnlyCollection<CommonModel>, string> ConvertString(KeyValuePair<ReadOnlyCollection<CommonModel>, string> value, Arg argument)
        {
            var locales = AliSettingKeysBLL.Ensureinstance(SettingKeys.Locale).Datas;
            // Adds an empty entry for each configured locale the subject lacks, so every
            // configured locale can be edited even when it has no text yet.
            List<CommonModel> list = value.Key.ToList();
            foreach (var item in locales)
            {
                if (!list.Contains(o => o.Name == item.ToString()))
                {
                    list.Add(new CommonModel(item.ToString(), ""));
                }
            }
            foreach (CommonModel common in list)
            {
                if (value.Value == "-1")
                {
                    // Entries are changed in place, so the objects in the incoming collection
                    // carry the new values too. With a specific locale, only the first entry with
                    // that name is changed.
                    common.Value = ConvertString(common.Value, argument);
                }
                else if (value.Value == common.Name)
                {
                    common.Value = ConvertString(common.Value, argument);
                    break;
                }
            }
            return new KeyValuePair<ReadOnlyCollection<CommonModel>, string>(new ReadOnlyCollection<CommonModel>(list), value.Value);
        }
    }
}
