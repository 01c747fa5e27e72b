/*
 * Runs a mapping model through each registered provider in list order, each provider receiving the
 * previous one's result. With no providers, the input comes back unchanged.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData.AIMapping.SourceHandler
{
    /// <summary>
    /// 匹配前对来源的处理：依次交给登记的各处理器（没有登记时来源不变）
    /// </summary>
    public static class SourceManager
    {
        /// <summary>
        /// Shared static list; providers run in the order they were added.
        /// </summary>
        public static readonly List<ISourceHandlerProvider> Providers = new List<ISourceHandlerProvider>();

        public static MappingModel HandlerSource(MappingModel source)
        {
            foreach (ISourceHandlerProvider provider in Providers)
            {
                source = provider.HandlerSource(source);
            }
            return source;
        }
    }
}
