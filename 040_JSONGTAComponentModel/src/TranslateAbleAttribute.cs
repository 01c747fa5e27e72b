/*
 * Marks a property, once per declaration and not inherited, with an IsHtml flag that is false
 * unless the constructor or a named argument sets it.
 */
using System;

namespace JSON.GTA.ComponentModel
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class TranslateAbleAttribute : Attribute
    {
        public TranslateAbleAttribute()
        {

        }
        public TranslateAbleAttribute(bool isHtml)
            : this()
        {
            this.IsHtml = isHtml;
        }

        public Boolean IsHtml { get; set; }
    }
}
