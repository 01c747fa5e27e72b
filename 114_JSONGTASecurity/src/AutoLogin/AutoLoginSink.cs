/*
 * A remoting message sink that adds login and retry handling to synchronous method calls on its
 * target. Only methods that carry AutoLoginAttribute or RetryIfErrorAttribute are handled; other
 * messages and all asynchronous calls go straight to the next sink. For handled calls, the shop
 * member named by the attribute is looked up and logged in first when it has no token. The call is
 * then resent after one successful re-login or, on other errors, up to TryCount more times.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Exceptions.Configuration;

namespace JSON.GTA.Security.AutoLogin
{
    /// <summary>
    /// 拦截 [Authorize] 对象上标了 AutoLogin / RetryIfError 的方法：
    /// 店铺没有令牌或调用抛出 UnauthorizedException 时请求店铺重新登录（OnlineShop.RequireLogin），
    /// 登录成功后把新令牌写回并重做调用；其它错误按 RetryIfError 的次数重试。
    /// </summary>
    class AutoLoginSink : IMessageSink
    {
        /// <summary>
        /// Object whose properties and fields GetMember searches when a name is not a parameter of
        /// the call.
        /// </summary>
        private readonly MarshalByRefObject _target;
        private readonly IMessageSink _nextSink;

        public AutoLoginSink(MarshalByRefObject target, IMessageSink nextSink)
        {
            _target = target;
            _nextSink = nextSink;
        }

        public IMessageSink NextSink
        {
            get { return _nextSink; }
        }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            return _nextSink.AsyncProcessMessage(msg, replySink);
        }

        public IMessage SyncProcessMessage(IMessage msg)
        {
            IMethodCallMessage call = msg as IMethodCallMessage;
            // Constructor calls are never intercepted, so login logic only runs on ordinary
            // methods.
            if (call == null || call.MethodBase is ConstructorInfo)
                return _nextSink.SyncProcessMessage(msg);

            var autoLogin = (AutoLoginAttribute)Attribute.GetCustomAttribute(call.MethodBase, typeof(AutoLoginAttribute), true);
            var retry = (RetryIfErrorAttribute)Attribute.GetCustomAttribute(call.MethodBase, typeof(RetryIfErrorAttribute), true);
            if (autoLogin == null && retry == null)
                return _nextSink.SyncProcessMessage(msg);

            object shop = null;
            // With no AutoLogin attribute these stay null and empty, and the re-login branch below
            // relies on that to return errors unchanged.
            object[] others = new object[0];
            if (autoLogin != null)
            {
                try
                {
                    shop = GetMember(call, autoLogin.mainCheck);
                    others = (autoLogin.AuthProsOrParas ?? new string[0]).Select(name => GetMember(call, name)).ToArray();
                }
                catch (AuthMemberNotFoundException ex)
                {
                    // A missing member is returned as the call's exception instead of being thrown
                    // inside the sink.
                    return new ReturnMessage(ex, call);
                }
                // 没有令牌的店铺先登录
                if (autoLogin.IsAuto && shop != null && !HasToken(shop) && !Login(shop, others))
                    return new ReturnMessage(new UnauthorizedException(), call);
            }

            // relogged caps re-login at once per call; retries counts only the failures that are
            // not authorization errors.
            bool relogged = false;
            int retries = 0;
            while (true)
            {
                IMethodReturnMessage result = (IMethodReturnMessage)_nextSink.SyncProcessMessage(msg);
                Exception error = result.Exception;
                if (error == null)
                    return result;

                if (error is UnauthorizedException)
                {
                    // 授权失效：只重新登录一次；登录失败或不重做时原错误交给调用者
                    if (autoLogin == null || !autoLogin.IsAuto || relogged || shop == null || !Login(shop, others) || !autoLogin.IsRedo)
                        return result;
                    // Marks the re-login, so a second UnauthorizedException returns the result
                    // instead of looping.
                    relogged = true;
                    continue;
                }

                // For example, a TryCount of 2 allows three calls in total; an error matching any
                // ExcludeExceptionEx type is returned at once.
                if (retry == null || retries >= retry.TryCount
                    || (retry.ExcludeExceptionEx != null && retry.ExcludeExceptionEx.Any(t => t.IsInstanceOfType(error))))
                    return result;
                retries++;
            }
        }

        /// <summary>
        /// 先找方法的参数，再找对象的属性或字段；都没有时抛出 AuthMemberNotFoundException
        /// </summary>
        private object GetMember(IMethodCallMessage call, string name)
        {
            ParameterInfo[] parameters = call.MethodBase.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].Name == name)
                    return call.GetArg(i);
            }

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            // Walks from the target's type up through its base types and checks a property before
            // a field at each level, so non-public members of base classes are found too.
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                    return property.GetValue(_target, null);
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                    return field.GetValue(_target);
            }
            throw new AuthMemberNotFoundException(name);
        }

        private static bool HasToken(object shop)
        {
            var online = shop as OnlineShop;
            if (online != null)
                return !string.IsNullOrEmpty(online.AccessToken);
            var old = shop as ONLINE_SHOP;
            // An object of neither shop type counts as having a token, so it never triggers the
            // upfront login.
            return old == null || !string.IsNullOrEmpty(old.SHOP_AccessToken);
        }

        /// <summary>
        /// 请求店铺重新登录；旧的 ONLINE_SHOP 按编号找到关联店铺来登录。成功后新令牌写入各个店铺对象。
        /// </summary>
        private static bool Login(object shop, object[] others)
        {
            var online = shop as OnlineShop;
            var old = shop as ONLINE_SHOP;
            // An old-style shop record is mapped to its live shop by SHOP_ID; if none is found,
            // login fails.
            if (online == null && old != null)
                online = AppContext.FindShop(old.SHOP_ID);
            if (online == null || !online.RaiseLoginEvent())
                return false;

            // The main shop is appended so that it, and every extra authorization member, receives
            // the new tokens; the live shop already holds them and is skipped.
            foreach (object item in others.Concat(new[] { shop }))
            {
                var oldShop = item as ONLINE_SHOP;
                if (oldShop != null)
                {
                    oldShop.SHOP_AccessToken = online.AccessToken;
                    oldShop.SHOP_RefreshToken = online.RefreshToken;
                }
                var onlineShop = item as OnlineShop;
                if (onlineShop != null && onlineShop != online)
                {
                    onlineShop.AccessToken = online.AccessToken;
                    onlineShop.RefreshToken = online.RefreshToken;
                }
            }
            return true;
        }
    }
}
