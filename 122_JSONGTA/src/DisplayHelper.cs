/*
 * Extension methods turn an enum value into display text from the DisplayAttribute or
 * DescriptionAttribute on the enum field with the same name as the value, and fall back to that
 * name when the attribute or its text is missing. Every lookup goes through GetAttribute, which
 * finds the field by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace JSON.GTA
{
    /// <summary>
    /// 枚举值的显示文字
    /// </summary>
    public static class DisplayHelper
    {
        /// <summary>
        /// Display 特性的 Name，没有时为成员名
        /// </summary>
        public static String GetDisplayName(this Enum value)
        {
            DisplayAttribute display = GetAttribute<DisplayAttribute>(value);
            // GetName returns null when Display sets no Name, so that case also falls back to the
            // member name instead of returning null.
            return display != null && display.GetName() != null ? display.GetName() : value.ToString();
        }

        /// <summary>
        /// Description 特性的文字，没有时为成员名
        /// </summary>
        public static String GetDescription(this Enum value)
        {
            DescriptionAttribute description = GetAttribute<DescriptionAttribute>(value);
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// Display 特性的 Description，没有时为成员名
        /// </summary>
        public static String GetDisplayDescription(this Enum value)
        {
            DisplayAttribute display = GetAttribute<DisplayAttribute>(value);
            return display != null && display.GetDescription() != null ? display.GetDescription() : value.ToString();
        }

        /// <summary>
        /// 字段的显示名（Display 特性的 Name，没有时为成员名）
        /// </summary>
        public static String GetGtaAttributeDisplayName(this Enum value)
        {
            return GetDisplayName(value);
        }

        /// <summary>
        /// 与 value 同一枚举类型的全部值
        /// </summary>
        public static IEnumerable<T> GetValues<T>(T value) where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Looks for the field named value.ToString(). A combined flags value such as "A, B", or a
        /// number with no defined member, has no such field, so this returns null and the callers
        /// show the plain name.
        /// </summary>
        private static T GetAttribute<T>(Enum value) where T : Attribute
        {
            if (value == null)
                return null;
            FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttribute<T>(false);
        }
    }
}
