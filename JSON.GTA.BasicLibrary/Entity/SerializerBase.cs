/*
 * Generic base for the XML-saved settings types. It gives each instance a fresh Guid and provides
 * reflection-based copying, equality, emptiness and combined validation over the public read-write
 * properties. Subclasses supply per-property messages through the abstract indexer, and Error
 * gathers them. EmailAccount and EmailTemplate below are two such types, each with its own
 * defaults and validation rules.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 以 XML 文件（文件名为 Guid）保存的设置项的基类：按属性值比较、复制与判空。
    /// </summary>
    public abstract class SerializerBase<T> : NotifyPropertyBase, IDataErrorInfo where T : SerializerBase<T>, new()
    {
        protected SerializerBase()
        {
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; set; }

        /// <summary>
        /// Recomputed by reflection on every access. It selects public readable and writable
        /// non-indexer properties not marked XmlIgnore, so IsEmpty, Error and getter-only members
        /// never take part in copying, comparing or validation.
        /// </summary>
        private static PropertyInfo[] ValueProperties
        {
            get
            {
                return typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                    && !p.IsDefined(typeof(XmlIgnoreAttribute), true)).ToArray();
            }
        }

        /// <summary>
        /// 把全部属性（Guid 在内）复制到 target
        /// </summary>
        public void Copy(T target)
        {
            // Values pass through the setters, so the target raises its own change notifications;
            // reference values such as arrays end up shared by both objects rather than
            // duplicated.
            foreach (var property in ValueProperties)
                property.SetValue(target, property.GetValue(this, null), null);
        }

        /// <summary>
        /// 除 Guid 外的属性都还是新建时的值
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                // Relies on the new() constraint: the fresh instance carries the type's
                // constructor defaults, so an EmailAccount whose only change is Prot set back to
                // 25 still counts as empty.
                var fresh = new T();
                return ValueProperties.Where(p => p.Name != "Guid").All(p => Equals(p.GetValue(this, null), p.GetValue(fresh, null)));
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as T;
            // Guid is among the compared properties, so two instances with identical settings but
            // different Guids are unequal. Each value uses its own Equals, so arrays compare by
            // reference.
            return other != null && ValueProperties.All(p => Equals(p.GetValue(this, null), p.GetValue(other, null)));
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because equal objects share a Guid; changing Guid after an
            // object is placed in a hash-based collection changes its hash there.
            return Guid.GetHashCode();
        }

        public abstract string this[string columnName] { get; }

        [XmlIgnore]
        public string Error
        {
            // Only the names from ValueProperties are checked, and their messages are joined by
            // newlines; an empty result means every checked property is valid.
            get { return string.Join(Environment.NewLine, ValueProperties.Select(p => this[p.Name]).Where(e => !string.IsNullOrEmpty(e))); }
        }
    }

    /// <summary>
    /// 发信用的邮箱账号（Email\Accounts\{Guid}.xml）
    /// </summary>
    public class EmailAccount : SerializerBase<EmailAccount>
    {
        public EmailAccount()
        {
            // The SMTP port defaults to 25 before any value is loaded.
            Prot = 25;
        }

        /// <summary>
        /// SMTP 服务器
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 端口（Port）
        /// </summary>
        public int Prot { get; set; }

        public bool IsSSL { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 测试邮件的收件地址，空时发给自己
        /// </summary>
        public string TestEmail { get; set; }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Host":
                        return string.IsNullOrWhiteSpace(Host) ? "请输入SMTP服务器" : string.Empty;
                    case "Prot":
                        // Valid ports are 1 through 65535 inclusive.
                        return Prot <= 0 || Prot > 65535 ? "端口必须在1到65535之间" : string.Empty;
                    case "Email":
                        // Only checks for non-blank text that contains an "@".
                        return string.IsNullOrWhiteSpace(Email) || !Email.Contains("@") ? "请输入正确的邮箱地址" : string.Empty;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Falls back to the bare address when no display name is set; otherwise the form is
            // DisplayName<Email>.
            return string.IsNullOrWhiteSpace(DisplayName) ? Email : string.Format("{0}<{1}>", DisplayName, Email);
        }
    }

    /// <summary>
    /// 邮件模板（Email\Templates\{Guid}.xml）；主题与正文中可插入参数
    /// </summary>
    public class EmailTemplate : SerializerBase<EmailTemplate>
    {
        public string Name { get; set; }

        public string Subject { get; set; }

        /// <summary>
        /// 正文（HTML）
        /// </summary>
        public string Content { get; set; }

        public override string this[string columnName]
        {
            get
            {
                // Content is not checked, so a template with an empty body passes validation.
                switch (columnName)
                {
                    case "Name":
                        return string.IsNullOrWhiteSpace(Name) ? "请输入模板名称" : string.Empty;
                    case "Subject":
                        return string.IsNullOrWhiteSpace(Subject) ? "请输入邮件主题" : string.Empty;
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
