/*
 * Transforms one string for batch editing in one of two modes picked by ProcessMode. Mode 1
 * ignores the input and returns ReplaceAllText; any other value runs an incremental pipeline. That
 * pipeline strips a matching prefix, then a matching suffix, then replaces every occurrence of
 * FindText, and finally wraps the result in BeforeAddText and AfterAddText. Each strip and the
 * find step can ignore case. All settings are bindable properties that raise OnPropertyChanged
 * only when the value really changes, and Reset clears the texts and turns case-insensitive
 * matching back on.
 */
namespace JSON.GTA.ControlLibrary.BatchEdit
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Settings live on the instance, so they hold for every value it processes until they are
    /// changed or Reset is called.
    /// </summary>
    public class TextHelper : Helper<string>
    {

        #region Propertys

        /// <summary>
        /// Prefix stripped from the start of a value, and only when the value begins with it; null
        /// or empty turns the step off.
        /// </summary>
        private string _beforeRemoveText;
        public string BeforeRemoveText
        {
            get { return _beforeRemoveText; }
            set
            {
                // Comparing first means a notification fires only on a real change; every property
                // below follows the same pattern.
                if (_beforeRemoveText != value)
                {
                    _beforeRemoveText = value;
                    OnPropertyChanged("BeforeRemoveText");
                }
            }
        }

        /// <summary>
        /// Suffix stripped from the end of a value, checked after the prefix strip; null or empty
        /// turns the step off.
        /// </summary>
        private string _afterRemoveText;
        public string AfterRemoveText
        {
            get { return _afterRemoveText; }
            set
            {
                if (_afterRemoveText != value)
                {
                    _afterRemoveText = value;
                    OnPropertyChanged("AfterRemoveText");
                }
            }
        }

        /// <summary>
        /// Added only after the removes and the find step, so text added here is never stripped
        /// again in the same call.
        /// </summary>
        private string _beforeAddText;
        public string BeforeAddText
        {
            get { return _beforeAddText; }
            set
            {
                if (_beforeAddText != value)
                {
                    _beforeAddText = value;
                    OnPropertyChanged("BeforeAddText");
                }
            }
        }

        private string _afterAddText;
        public string AfterAddText
        {
            get { return _afterAddText; }
            set
            {
                if (_afterAddText != value)
                {
                    _afterAddText = value;
                    OnPropertyChanged("AfterAddText");
                }
            }
        }

        /// <summary>
        /// Matched as literal text, not as a pattern; it is escaped before it is used in a Regex.
        /// </summary>
        private string _findText;
        public string FindText
        {
            get { return _findText; }
            set
            {
                if (_findText != value)
                {
                    _findText = value;
                    OnPropertyChanged("FindText");
                }
            }
        }

        /// <summary>
        /// Backs ReplaceText; a null value is treated as empty in Process, so the found text is
        /// deleted.
        /// </summary>
        private string _reglaceText;
        public string ReplaceText
        {
            get { return _reglaceText; }
            set
            {
                if (_reglaceText != value)
                {
                    _reglaceText = value;
                    OnPropertyChanged("ReplaceText");
                }
            }
        }

        /// <summary>
        /// Defaults to true, so matching ignores case until this is switched off; Reset restores
        /// true for all three flags.
        /// </summary>
        private bool _beforeRemoveIgnoreCase = true;
        public bool BeforeRemoveIgnoreCase
        {
            get { return _beforeRemoveIgnoreCase; }
            set
            {
                if (_beforeRemoveIgnoreCase != value)
                {
                    _beforeRemoveIgnoreCase = value;
                    OnPropertyChanged("BeforeRemoveIgnoreCase");
                }
            }
        }

        private bool _afterRemoveIgnoreCase = true;
        public bool AfterRemoveIgnoreCase
        {
            get { return _afterRemoveIgnoreCase; }
            set
            {
                if (_afterRemoveIgnoreCase != value)
                {
                    _afterRemoveIgnoreCase = value;
                    OnPropertyChanged("AfterRemoveIgnoreCase");
                }
            }
        }

        private bool _findIgnoreCase = true;
        public bool FindIgnoreCase
        {
            get { return _findIgnoreCase; }
            set
            {
                if (_findIgnoreCase != value)
                {
                    _findIgnoreCase = value;
                    OnPropertyChanged("FindIgnoreCase");
                }
            }
        }

        /// <summary>
        /// Only the value 1 triggers whole replacement; 0 and any other value take the incremental
        /// path.
        /// </summary>
        private int _processMode;

        /// <summary>
        /// 处理模式：0：增量模式，1：替换模式
        /// </summary>
        public int ProcessMode
        {
            get { return _processMode; }
            set
            {
                if (_processMode != value)
                {
                    _processMode = value;
                    OnPropertyChanged("ProcessMode");
                }
            }
        }

        /// <summary>
        /// Returned unchanged in mode 1, even when it is null.
        /// </summary>
        private string _replaceAllText;

        /// <summary>
        /// 替换全部的文本
        /// </summary>
        public string ReplaceAllText
        {
            get { return _replaceAllText; }
            set
            {
                if (_replaceAllText != value)
                {
                    _replaceAllText = value;
                    OnPropertyChanged("ReplaceAllText");
                }
            }
        }

        #endregion

        /// <summary>
        /// Applies the settings in a fixed order: prefix strip, suffix strip, find/replace, then
        /// the add texts.
        /// </summary>
        public override string Process(string value)
        {
            //替换模式：直接替换
            if (ProcessMode == 1)
            {
                // The input is not looked at, so a null ReplaceAllText yields null for every
                // value.
                return ReplaceAllText;
            }

            var hasBeforeAdd = !String.IsNullOrEmpty(BeforeAddText);
            var hasAfterAdd = !String.IsNullOrEmpty(AfterAddText);
            var hasBeforeRemove = !String.IsNullOrEmpty(BeforeRemoveText);
            var hasAfterRemove = !String.IsNullOrEmpty(AfterRemoveText);
            var hasFind = !String.IsNullOrEmpty(FindText);

            // With no text setting given, the value comes back unchanged, including null.
            if (hasBeforeAdd || hasAfterAdd || hasBeforeRemove || hasAfterRemove || hasFind)
            {
                if (value == null)
                {
                    // A null input skips stripping and find, and C# concatenation treats null
                    // parts as empty. So "A" plus null gives "A", and if only remove or find texts
                    // are set the result is "".
                    value = BeforeAddText + AfterAddText;
                }
                else
                {
                    // The length guard keeps Substring in range; a prefix longer than the value
                    // simply skips the step.
                    if (hasBeforeRemove && BeforeRemoveText.Length <= value.Length)
                    {
                        var beforeRemoveValue = value.Substring(0, BeforeRemoveText.Length);
                        var isRemove = false;
                        if (BeforeRemoveIgnoreCase)
                        {
                            // Lowercasing uses the current culture on both sides.
                            isRemove = beforeRemoveValue.ToLower() == BeforeRemoveText.ToLower();
                        }
                        else
                        {
                            isRemove = beforeRemoveValue == BeforeRemoveText;
                        }
                        if (isRemove)
                        {
                            // Example: "ABCxyz" with prefix "abc" and case ignored becomes "xyz";
                            // only the one occurrence at the very start is removed.
                            value = value.Substring(BeforeRemoveText.Length);
                        }
                    }

                    // Checks the already shortened value. Example: "abcabc" with prefix and suffix
                    // "abc" becomes "abc" after the first step and then "".
                    if (hasAfterRemove && AfterRemoveText.Length <= value.Length)
                    {
                        var afterRemoveValue = value.Substring(value.Length - AfterRemoveText.Length);
                        var isRemove = false;
                        if (AfterRemoveIgnoreCase)
                        {
                            isRemove = afterRemoveValue.ToLower() == AfterRemoveText.ToLower();
                        }
                        else
                        {
                            isRemove = afterRemoveValue == AfterRemoveText;
                        }
                        if (isRemove)
                        {
                            value = value.Substring(0, value.Length - AfterRemoveText.Length);
                        }
                    }

                    if (hasFind)
                    {
                        // Null ReplaceText becomes empty, so each match is deleted.
                        var replaceText = ReplaceText ?? String.Empty;
                        // Example: FindText "abc", ReplaceText "ABC", case ignored. The lowercased
                        // texts are equal, so the regex branch is skipped and the else branch does
                        // an exact-case Replace, which changes only "abc".
                        if (FindIgnoreCase && FindText.ToLower() != replaceText.ToLower())
                        {
                            // ReplaceText is passed as a regex replacement string, so "$"
                            // sequences in it are read as substitutions in this branch only.
                            value = Regex.Replace(value, Regex.Escape(FindText), replaceText, RegexOptions.IgnoreCase);
                        }
                        else if (FindText != replaceText)
                        {
                            // string.Replace matches exact case and replaces every occurrence.
                            value = value.Replace(FindText, replaceText);
                        }
                    }

                    // Null add texts concatenate as empty.
                    value = BeforeAddText + value + AfterAddText;
                }

            }
            return value;
        }

        /// <summary>
        /// ProcessMode is left as it is, so a helper in mode 1 stays in mode 1 after Reset.
        /// </summary>
        public override void Reset()
        {
            // The chained assignment sets each text to null, and each setter notifies only if its
            // value was not already null.
            BeforeAddText = BeforeRemoveText = AfterAddText = AfterRemoveText = FindText = ReplaceText = ReplaceAllText = null;
            AfterRemoveIgnoreCase = BeforeRemoveIgnoreCase = FindIgnoreCase = true;
        }
    }
}
