/*
 * Extends ValidationResult to carry a list of inner results together with one combined error
 * message. AddResult stores every result it is given and appends that result's message to
 * ErrorMessage on a new line, unless the text already appears somewhere in the message. The
 * collection and object validators in this namespace create one with an empty message and add each
 * failure to it.
 */
namespace JSON.GTA.Verification
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// 错误验证集合。
    /// </summary>
    public class CompositeValidationResult : ValidationResult
    {
        /// <summary>
        /// 错误集合。
        /// </summary>
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="errorMessage">错误消息。</param>
        public CompositeValidationResult(string errorMessage)
            : base(errorMessage)
        {
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="errorMessage">错误消息。</param>
        /// <param name="memberNames">相关属性集合。</param>
        public CompositeValidationResult(string errorMessage, IEnumerable<string> memberNames)
            : base(errorMessage, memberNames)
        {
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="validationResult">验证结果。</param>
        protected CompositeValidationResult(ValidationResult validationResult)
            : base(validationResult)
        {
        }

        /// <summary>
        /// 获取所有的错误验证。
        /// </summary>
        public IEnumerable<ValidationResult> Results
        {
            get { return this._results; }
        }

        /// <summary>
        /// 添加一个新的错误。
        /// </summary>
        /// <param name="validationResult">新的验证错误。</param>
        public void AddResult(ValidationResult validationResult)
        {
            // The substring check drops repeated text: adding "A required" twice leaves one line,
            // though both results stay in Results. A message contained in an earlier one, such as
            // "required" after "A required", is not appended either.
            if (this.ErrorMessage.IndexOf(validationResult.ErrorMessage) == -1)
            {
                // A line break is added only between messages, so the first message added to an
                // empty one has no leading break.
                if (!string.IsNullOrEmpty(this.ErrorMessage))
                {
                    this.ErrorMessage += System.Environment.NewLine;
                }

                this.ErrorMessage += validationResult.ErrorMessage;
            }

            // Every result is stored, even when its message was not appended.
            this._results.Add(validationResult);
        }
    }
}
