/*
 * Parses an .ini file into sections and keys, which callers read with GetSection and then GetKey.
 * Load clears everything and rebuilds it from the file, so sections and keys from an earlier load
 * are dropped.
 */
namespace JSON.Libraries.ExcelTemplate
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// .ini 设置文件：[节] 下为“键=值”的行，以 ; 或 # 开头的行为注释；节名和键名不区分大小写
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, IniSection> _sections = new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        public void Load(string fileName)
        {
            _sections.Clear();
            // Holds the section currently being read. Key lines that come before the first header
            // have no section and are ignored.
            IniSection section = null;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                    continue;
                // A repeated header, in any letter case, reuses the earlier section, so the keys
                // of both parts merge.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                        _sections.Add(name, section = new IniSection(name));
                    continue;
                }
                // A key needs at least one character before the first '=', and the value is
                // everything after it. So "a=b=c" gives key a with value "b=c", and "=x" is
                // skipped.
                int index = line.IndexOf('=');
                if (section != null && index > 0)
                    section.SetKey(line.Substring(0, index).Trim(), line.Substring(index + 1).Trim());
            }
        }

        /// <summary>
        /// 没有该节时返回 null
        /// </summary>
        public IniSection GetSection(string name)
        {
            IniSection section;
            return _sections.TryGetValue(name, out section) ? section : null;
        }
    }

    public class IniSection
    {
        private readonly Dictionary<string, IniKey> _keys = new Dictionary<string, IniKey>(StringComparer.OrdinalIgnoreCase);

        public IniSection(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// 没有该键时返回 null
        /// </summary>
        public IniKey GetKey(string name)
        {
            IniKey key;
            return _keys.TryGetValue(name, out key) ? key : null;
        }

        internal void SetKey(string name, string value)
        {
            // A repeated key replaces the earlier one, so the last value in the file wins.
            _keys[name] = new IniKey(name, value);
        }
    }

    public class IniKey
    {
        public IniKey(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
