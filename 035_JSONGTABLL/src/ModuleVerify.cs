/*
 * Checks module licenses against a remote module service and caches each result by module id in a
 * shared singleton. Verify reuses a cached license only if it is of the Count type and was fetched
 * at most 10 minutes ago. Otherwise it asks the service, up to three times. It returns true only
 * for Count, LimitlessCount or Permanent licenses.
 */
using System;
using System.Collections.Concurrent;
using JSON.GTA.Service;
using JSON.GTA.Service.Contract;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 模块授权
    /// </summary>
    public class ModuleVerify
    {
        static ModuleVerify()
        {
            // The static constructor builds the single shared instance, which owns the license
            // cache.
            Instance = new ModuleVerify();
        }

        /// <summary>
        /// 实例
        /// </summary>
        public static ModuleVerify Instance { get; private set; }

        /// <summary>
        /// 模块许可证
        /// </summary>
        class ModuleLicense
        {
            /// <summary>
            /// 许可证
            /// </summary>
            public License License { get; private set; }

            /// <summary>
            /// 请求时间
            /// </summary>
            public DateTime RequestTime { get; private set; }

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="license"></param>
            public ModuleLicense(License license)
            {
                if (license == null)
                {
                    throw new ArgumentNullException("license");
                }

                License = license;
                // This local time stamp is what Verify uses to age the cached entry.
                RequestTime = DateTime.Now;
            }
        }

        /// <summary>
        /// This is thread-safe so concurrent Verify calls can read and replace entries without
        /// locking.
        /// </summary>
        private ConcurrentDictionary<Guid, ModuleLicense> _moduleLicenses = new ConcurrentDictionary<Guid, ModuleLicense>();

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="moduleId"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public bool Verify(Guid moduleId, bool isCount)
        {
            ModuleLicense moduleLicense;
            double ts;
            if (_moduleLicenses.TryGetValue(moduleId, out moduleLicense))
            {
                ts = (DateTime.Now - moduleLicense.RequestTime).TotalMinutes;
                // A negative age covers a clock moved backwards. Any non-Count type is never
                // reused, so it is always re-checked. For example, a Count license fetched 4
                // minutes ago is reused without calling the service, while one fetched 11 minutes
                // ago is fetched again.
                if (moduleLicense.License.Type != LicenseType.Count//如果已过期
                    || ts > 10 || ts < 0)
                {
                    moduleLicense = null;
                }
            }

            if (moduleLicense == null)
            {
                // Every exception is swallowed. If all three attempts fail, moduleLicense stays
                // null and Verify returns false.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        using (ModuleClient client = new ModuleClient())
                        {
                            moduleLicense = new ModuleLicense(client.Verify(moduleId, isCount));
                            // The entry is stored under the ModuleId in the returned license, not
                            // under the moduleId argument.
                            _moduleLicenses[moduleLicense.License.ModuleId] = moduleLicense;
                            break;
                        }
                    }
                    catch
                    {

                    }
                }
            }

            return moduleLicense != null && (moduleLicense.License.Type == LicenseType.Count
                || moduleLicense.License.Type == LicenseType.LimitlessCount || moduleLicense.License.Type == LicenseType.Permanent);
        }
    }
}
