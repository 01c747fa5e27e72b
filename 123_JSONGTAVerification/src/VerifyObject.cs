/*
 * Gives entity classes automatic validation through the IDataErrorInfo interface by reading the
 * DataAnnotations ValidationAttribute instances on the type T and on its properties. For each T,
 * reflection builds three lookups: a compiled value getter per validated property, that property's
 * attributes, and the class-level attributes. These lookups are stored in an ObjectCache under
 * keys derived from the type, and the constructor fetches them once per instance. Error walks
 * every lookup plus the overridable Validate hook. The string indexer checks one property and, for
 * unvalidated names, raises PropertyChanged for "Error" instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Caching;
using System.Threading;

namespace JSON.GTA.Verification
{
    /// <summary>
    /// 自动验证对象
    /// </summary>
    [Serializable]
    public class VerifyObject<T> : INotifyPropertyChanged, IDataErrorInfo where T : VerifyObject<T>
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T has its own
        /// copies of these fields, while the default caches below are shared by all T.
        /// </summary>
        private static string _cacheKeyPrefix;
        private static string CacheKeyPrefix
        {
            get
            {
                if (_cacheKeyPrefix == null)
                    _cacheKeyPrefix = "VerifyObject<T>::";
                return _cacheKeyPrefix;
            }
        }

        /// <summary>
        /// An entry not read for five minutes is evicted and rebuilt by reflection on the next
        /// construction; instances that already hold the dictionaries keep using them.
        /// </summary>
        private static CacheItemPolicy _cacheItemPolicy = new CacheItemPolicy
        {
            SlidingExpiration = TimeSpan.FromMinutes(5),
        };
        private static CacheItemPolicy CacheItemPolicy
        {
            get { return _cacheItemPolicy; }
            set { _cacheItemPolicy = value; }
        }

        private static ObjectCache _prototypeCache;
        private static ObjectCache PrototypeCache
        {
            // When no cache has been assigned, the process-wide MemoryCache.Default is used, which
            // is why keys must include the type id.
            get { return _prototypeCache ?? MemoryCache.Default; }
            set { _prototypeCache = value; }
        }
        private static ObjectCache _validatorCache;
        private static ObjectCache ValidatorCache
        {
            get { return _validatorCache ?? MemoryCache.Default; }
            set { _validatorCache = value; }
        }
        private static ObjectCache _objValidatorCache;
        private static ObjectCache ObjValidatorCache
        {
            get { return _objValidatorCache ?? MemoryCache.Default; }
            set { _objValidatorCache = value; }
        }

        /// <summary>
        /// Memoizes type ids so the GUID or name is computed once per type.
        /// </summary>
        private static ConcurrentDictionary<Type, string> _typeIds = new ConcurrentDictionary<Type, string>();
        /// <summary>
        /// 获取缓存Key
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>指定类型的缓存Key</returns>
        private static string GetCacheKey(Type type)
        {
            // The key is the fixed prefix followed by the type id; GetValidators and
            // GetObjValidators append "1" and "2" so the three lookups for one type share the
            // cache without overwriting each other.
            return CacheKeyPrefix + GetTypeId(type);
        }
        /// <summary>
        /// 获取类型Id
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>与类型对应的Id</returns>
        private static string GetTypeId(Type type)
        {
            // Each Type gets its Id once. The "B" format gives a braced GUID string.
            // Mono gives every type without a GuidAttribute the empty GUID: the type's full name keeps
            // the types apart there.
            return _typeIds.GetOrAdd(type, (_) => type.GUID == Guid.Empty ? type.AssemblyQualifiedName : type.GUID.ToString("B"));
        }

        /// <summary>
        /// Maps each property that carries at least one ValidationAttribute to a compiled getter;
        /// properties without validation attributes are left out, so the indexer treats them as
        /// unvalidated.
        /// </summary>
        private static Dictionary<string, Func<T, object>> GetPropertyGetters()
        {
            var typeT = typeof(T);
            var key = GetCacheKey(typeT);
            var result = PrototypeCache.Get(key) as Dictionary<string, Func<T, object>>;
            if (result != null)
                return result;

            result =
                   typeT.GetProperties()
                         .Where(p => GetValidations(p).Any())
                         .ToDictionary(p => p.Name,
                                             p => GetValueGetter(p));

            // ObjectCache.Add leaves an existing entry in place, so if two threads both miss, the
            // first stored dictionary stays cached and the second caller still returns its own
            // equal result.
            PrototypeCache.Add(key, result, CacheItemPolicy);

            return result;
        }
        private static Dictionary<string, ValidationAttribute[]> GetValidators()
        {
            var typeT = typeof(T);
            var key = GetCacheKey(typeT) + "1";
            var result = PrototypeCache.Get(key) as Dictionary<string, ValidationAttribute[]>;
            if (result != null)
                return result;

            // Built with the same filter as GetPropertyGetters, so both dictionaries have the same
            // keys, which Error relies on when it indexes propertyGetters by a validator key.
            result = typeT.GetProperties()
                    .Where(p => GetValidations(p).Any())
                    .ToDictionary(p => p.Name,
                                p => GetValidations(p));

            PrototypeCache.Add(key, result, CacheItemPolicy);

            return result;

        }
        private static IList<ValidationAttribute> GetObjValidators()
        {
            var typeT = typeof(T);
            var key = GetCacheKey(typeT) + "2";
            var result = PrototypeCache.Get(key) as IList<ValidationAttribute>;
            if (result != null)
                return result;

            // Inherited attributes are included because inherit is true; only ValidationAttribute
            // instances on the class itself are kept.
            var attributes =
                            typeT.GetCustomAttributes(true)
                                    .Where(p => p is ValidationAttribute);
            result = new List<ValidationAttribute>();
            foreach (var attribute in attributes)
            {
                result.Add(attribute as ValidationAttribute);
            }

            PrototypeCache.Add(key, result, CacheItemPolicy);

            return result;
        }

        /// <summary>
        /// NonSerialized fields are not restored by serialization and no constructor runs then, so
        /// a deserialized instance has null lookups and reports no errors.
        /// </summary>
        [NonSerialized]
        private readonly Dictionary<string, Func<T, object>> propertyGetters;
        [NonSerialized]
        private readonly Dictionary<string, ValidationAttribute[]> validators;
        [NonSerialized]
        private readonly IList<ValidationAttribute> objValidators;
        [NonSerialized]
        ValidationContext context;

        [NonSerialized]
        private Type _validateType;
        private Type ValidateType
        {
            get { return _validateType; }
            set { _validateType = value; }
        }

        /// <summary>
        /// 初始化 VerifyObject对象
        /// </summary>
        public VerifyObject()
            : this(true)
        {
        }
        /// <summary>
        /// 初始化 VerifyObject对象
        /// </summary>
        /// <param name="shouldVerify">是否需要验证</param>
        public VerifyObject(bool shouldVerify)
        {
            // With shouldVerify false every lookup stays null, and both Error and the indexer
            // return empty strings.
            if (shouldVerify)
            {
                Verification.Culture = Thread.CurrentThread.CurrentCulture;

                // The context wraps this instance, so attributes that inspect the object instance
                // can see the entity being checked.
                context = new ValidationContext(this, null, null);
                ValidateType = typeof(T);
                propertyGetters = GetPropertyGetters();
                validators = GetValidators();
                objValidators = GetObjValidators();
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Null lookups mean validation was switched off or the object was deserialized.
                if (propertyGetters == null || validators == null)
                {
                    return string.Empty;
                }

                var errors = new List<string>();
                var _this = this as T;

                foreach (var propertieInfo in validators)
                {
                    if (propertieInfo.Value == null) continue;

                    foreach (var validator in propertieInfo.Value)
                    {
                        // Each property value is read through its compiled getter and passed to
                        // every attribute on that property.
                        var res = validator.GetValidationResult(
                                                  propertyGetters[propertieInfo.Key](_this),
                                                  context);

                        // ValidationResult.Success is null, so any non-null result counts as a
                        // failure.
                        if (res != ValidationResult.Success)
                        {
                            errors.Add(GetErrorMessage(validator, res));
                        }
                    }
                }

                foreach (var validator in objValidators)
                {
                    // Class-level attributes receive the whole object rather than a property
                    // value.
                    ValidationResult res = validator.GetValidationResult(this, context);
                    if (res != ValidationResult.Success)
                    {
                        errors.Add(GetErrorMessage(validator, res));
                    }
                }

                // A null from Validate adds nothing.
                var objErrors = Validate();
                if (objErrors != null)
                {
                    errors.AddRange(objErrors);
                }

                // Distinct drops repeated messages, for example when two properties fail with the
                // same text, before joining them with new lines.
                return string.Join(Environment.NewLine, errors.Distinct());
            }
        }

        void PrintResults(IEnumerable<ValidationResult> results, IList<string> errors)
        {
            foreach (var item in results)
            {
                errors.Add(item.ErrorMessage);
                if (item is CompositeValidationResult)
                {
                    PrintResults((item as CompositeValidationResult).Results, errors);
                }
            }
        }

        /// <summary>
        /// Override this in the subclass to add messages that attributes cannot express; returning
        /// null means no extra errors.
        /// </summary>
        public virtual IList<string> Validate()
        {
            return null;
        }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Only property names with validation attributes are checked.
                if (propertyGetters != null && propertyGetters.ContainsKey(columnName))
                {
                    try
                    {
                        // An exception from the getter or a validator is caught below and its
                        // message is shown as the property's error text.
                        var arg = propertyGetters[columnName]((this) as T);

                        var result = new List<string>();
                        foreach (var validator in validators[columnName])
                        {
                            var res = validator.GetValidationResult(arg, context);
                            if (res != ValidationResult.Success)
                            {
                                result.Add(GetErrorMessage(validator, res));
                            }
                        }
                        return string.Join(Environment.NewLine, result);
                    }
                    catch (Exception exp)
                    {
                        return exp.Message;
                    }
                }
                else
                {
                    // For any other name, listeners are told that Error may have changed, and no
                    // error is reported for that name.
                    OnPropertyChanged("Error");
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Picks a message in order: the result's own text, the attribute's ErrorMessage, a static
        /// property named by the resource settings, and finally the Verification.UnknowException
        /// fallback.
        /// </summary>
        private string GetErrorMessage(ValidationAttribute attr, ValidationResult result)
        {
            if (result != ValidationResult.Success &&
                result != null &&
                !string.IsNullOrEmpty(result.ErrorMessage))
                return result.ErrorMessage;
            if (!string.IsNullOrEmpty(attr.ErrorMessage))
            {
                return attr.ErrorMessage;
            }
            if (attr.ErrorMessageResourceType != null &&
                !string.IsNullOrEmpty(attr.ErrorMessageResourceName))
            {
                var property = attr.ErrorMessageResourceType
                        .GetProperty(attr.ErrorMessageResourceName,
                                BindingFlags.Static |
                                BindingFlags.Public |
                                BindingFlags.NonPublic);
                if (property != null)
                {
                    // The resolved text is written back into the attribute and the resource
                    // settings are cleared, so later calls take the ErrorMessage branch; the
                    // attribute arrays are cached and shared, so this affects every instance of T.
                    attr.ErrorMessage = property.GetValue(null, null).ToString();
                    attr.ErrorMessageResourceName = null;
                    attr.ErrorMessageResourceType = null;
                    return attr.ErrorMessage;
                }
            }

            return Verification.UnknowException;
        }

        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            // Returns an empty array when the property has no validation attributes, which makes
            // Any() false in the filters above.
            return property.GetCustomAttributes(typeof(ValidationAttribute), true) as ValidationAttribute[];
        }

        private static Func<T, object> GetValueGetter(PropertyInfo property)
        {
            var instanceParameter = Expression.Parameter(typeof(T), "i");
            // TypeAs to object boxes value-type properties, so the lambda is i =>
            // (object)i.Property and fits Func<T, object>.
            var returnValue = Expression.TypeAs(Expression.Property(instanceParameter, property), typeof(object));
            return Expression.Lambda(returnValue, new[] { instanceParameter }).Compile() as Func<T, object>;
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性值更改事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 触发属性值更改事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                // The event is raised with this instance as the sender.
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
