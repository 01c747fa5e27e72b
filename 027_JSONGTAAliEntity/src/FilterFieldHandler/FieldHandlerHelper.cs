/*
 * Finds the filter-field handler for a given FilterFieldType. On the first lookup it reflects over
 * this assembly and creates one instance of each concrete IFieldHandler class. It refuses two
 * handlers for the same field type. It also checks that the handler count equals the number of
 * field types flagged for the Ali shop. The resulting array is cached and reused by every later
 * call.
 */
using JSON.GTA.Entity.Filter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterFieldHandler
{
    public static class FieldHandlerHelper
    {
        /// <summary>
        /// Stays null until the first GetHandler call fills it, and is reused from then on.
        /// </summary>
        static IFieldHandler[] fieldHandlers = null;

        public static IFieldHandler GetHandler(FilterFieldType filterFieldEnum)
        {
            if (fieldHandlers == null)
                fieldHandlers = InitHandler();
            // Returns null when no handler reports the requested field type.
            return fieldHandlers.FirstOrDefault(x => x.FilterFieldEnum == filterFieldEnum);
        }

        /// <summary>
        /// 初始化Handler
        /// </summary>
        /// <returns></returns>
        static IFieldHandler[] InitHandler()
        {
            var types = typeof(FieldHandlerHelper).Assembly.GetTypes().Where(x => x.GetInterfaces().Contains(typeof(IFieldHandler)) && !x.IsAbstract && x.IsClass);
            List<IFieldHandler> list = new List<IFieldHandler>();
            //生成实例
            foreach (var type in types)
            {
                // Each handler class needs a public parameterless constructor so that
                // Activator.CreateInstance can build it.
                IFieldHandler handler = Activator.CreateInstance(type) as IFieldHandler;
                // A second class reporting the same FilterFieldEnum stops initialization with an
                // exception that names the field's display name.
                if (list.Any(x => x.FilterFieldEnum == handler.FilterFieldEnum))
                    throw new Exception(handler.FilterFieldEnum.GetDisplayName() + "处理方式重复");
                list.Add(handler);
            }
            //check
            ValidateAllHandlerExist(list);
            return list.ToArray();
        }

        /// <summary>
        /// 检查是否每一个条件都存在处理方式，如果不存在，则抛异常
        /// </summary>
        static void ValidateAllHandlerExist(List<IFieldHandler> handlers)
        {
            List<FilterFieldType> shouldHandles = new List<FilterFieldType>();
            var enableAliShopfilters = Enum.GetValues(typeof(FilterFieldType)).Cast<FilterFieldType>().ToList();
            foreach (var item in enableAliShopfilters)
            {
                // Only field types whose shop-type flags include Ali must have a handler.
                if ((item.GetFilterShopType() & FilterShopEnum.Ali) > 0)
                {
                    shouldHandles.Add(item);
                }
            }
            // Only when the counts differ are the unhandled types collected, by comparing enum
            // names as strings, and reported together in one exception.
            if (shouldHandles.Count != handlers.Count)
            {
                List<string> notHandleFilters = new List<string>();
                foreach (var item in shouldHandles)
                {
                    if (!handlers.Any(x => x.FilterFieldEnum.ToString().Equals(item.ToString())))
                        notHandleFilters.Add(item.ToString());
                }
                throw new Exception(String.Join(",", notHandleFilters) + ",未实现对应的条件处理！");
            }
        }
    }
}
