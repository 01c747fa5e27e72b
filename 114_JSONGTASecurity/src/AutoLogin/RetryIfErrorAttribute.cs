/*
 * Holds retry settings for a method: how many tries to make (2 by default) and which exception
 * types are excluded from retrying.
 */
using System;
using JSON.GTA.Exceptions.Runtime;
using JSON.GTA.Exceptions;
using JSON.GTA.Exceptions.Security;

namespace JSON.GTA.Security.AutoLogin
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class RetryIfErrorAttribute : Attribute
    {
        public RetryIfErrorAttribute()
            : this(2)
        { }

        #region 构建函数
        /// <summary>
        /// Chains to the parameterless constructor, so TryCount stays 2 when only exclusions are
        /// given.
        /// </summary>
        public RetryIfErrorAttribute( params Type[] excludeExceptionEx) :this()
        {
            ExcludeExceptionEx = excludeExceptionEx;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 排除除外Exception 异常无重试
        /// </summary>
        public Type[] ExcludeExceptionEx
        {
            get;
            set;
        }

        #region 构建函数
        public RetryIfErrorAttribute(int tryCount)
        {
            this.TryCount = tryCount;
        }
        #endregion

        public int TryCount { get; set; }

        #endregion
    }
}
