/*
 * Plain data holder for a template style with its content, a system flag and timestamps, with no
 * validation or notification.
 */
namespace JSON.GTA.Ali.Entity
{
    using System;
    using System.Runtime.CompilerServices;

    public class AliMarketingProductStyle
    {
        public int SytleId { get; set; }

        public string TemplateContet { get; set; }

        public bool IsSystem { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
