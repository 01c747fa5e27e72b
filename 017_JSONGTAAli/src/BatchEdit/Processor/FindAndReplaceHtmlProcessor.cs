/*
 * Runs a find-and-replace over a product's detail entries. For plain-text and text-with-image
 * entries, both the content and the title are replaced. For HTML entries, the contents and the
 * search text both go through HtmlHelper.Format before replacing, while the replacement text is
 * used as given. Entries are changed in place and the same list is returned. Process, the entry
 * point for a locale-keyed detail pair, hands off to the Convert overload that takes that pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    ///   查找替换
    /// </summary>
    internal class FindAndReplaceHtmlProcessor : DetailMultilingual<FindAndReplaceTextProcessor.Info>
    {
        #region property

        public bool IsMultiline { get { return true; } }

        public override string Title { get { return "查找替换"; } }

        /// <summary>
        /// Shares its data template key with FindAndReplaceTextProcessor, matching the Info
        /// argument type it reuses.
        /// </summary>
        public override string DataTemplateKey { get { return "FindAndReplaceTextProcessor"; } }

        #endregion

        #region Methods

        protected override FindAndReplaceTextProcessor.Info GetArgumentDefault()
        {
            return new FindAndReplaceTextProcessor.Info();
        }

        protected override List<Entity.ProductDetailNew> Convert(List<Entity.ProductDetailNew> value,
                                                                FindAndReplaceTextProcessor.Info argument)
        {
            try
            {
                // Nothing changes when the argument is null or when the find and replace texts are
                // equal, since replacing a text with itself would leave every entry as it was.
                if (value.IsEmptyAndGreaterThanZero() && argument != null && argument.FindText != argument.ReplaceText)
                {
                    foreach (var item in value)
                    {
                        // The type checks run in this order and each entry takes at most one
                        // branch; entries of any other type are left untouched.
                        if (item is Entity.ProductDetailNewForText)
                        {
                            ((Entity.ProductDetailNewForText)(item)).Content =
                                Utilities.StringUtility.Replace(((Entity.ProductDetailNewForText)(item)).Content,
                                                                argument.FindText, argument.ReplaceText,
                                                                argument.IgnoreCase, argument.FullWord);
                            ((Entity.ProductDetailNewForText) (item)).ContentTitle =
                                Utilities.StringUtility.Replace(((Entity.ProductDetailNewForText) (item)).ContentTitle,
                                                                argument.FindText, argument.ReplaceText,
                                                                argument.IgnoreCase, argument.FullWord);
                        }
                        else if (item is Entity.ProductDetailNewFroTextImage)
                        {
                            ((Entity.ProductDetailNewFroTextImage)(item)).Content =
                                Utilities.StringUtility.Replace(((Entity.ProductDetailNewFroTextImage)(item)).Content,
                                                                argument.FindText, argument.ReplaceText,
                                                                argument.IgnoreCase, argument.FullWord);
                            ((Entity.ProductDetailNewFroTextImage)(item)).ContentTitle =
                                Utilities.StringUtility.Replace(((Entity.ProductDetailNewFroTextImage)(item)).ContentTitle,
                                                                argument.FindText, argument.ReplaceText,
                                                                argument.IgnoreCase, argument.FullWord);
                        }
                        else if (item is Entity.ProductDetailNewForHtml)
                        {
                            var htmlDetail = (item as Entity.ProductDetailNewForHtml);
                            // Both the contents and the search text pass through HtmlHelper.Format
                            // before matching, and the formatted contents are written back even
                            // when nothing matches.
                            var content = HtmlHelper.Format(htmlDetail.Contents);
                            var findText = HtmlHelper.Format(argument.FindText);
                            htmlDetail.Contents = Utilities.StringUtility.Replace(content, findText,
                                                                         argument.ReplaceText,
                                                                         argument.IgnoreCase, argument.FullWord);
                        }
                    }
                }
            }
            catch
            {
            }

            // This line is also reached after an exception in the loop, which is caught above;
            // entries edited before the exception keep their new text and the rest stay as they
            // were.
            return value;
        }

        protected override KeyValuePair<ReadOnlyCollection<Entity.DeTailLocale>, string> Process(
            KeyValuePair<ReadOnlyCollection<Entity.DeTailLocale>, string> value,
            FindAndReplaceTextProcessor.Info argument)
        {
            // The pair argument cannot bind to the list overload above, so this call goes to the
            // Convert overload that accepts the locale collection and string.
            return Convert(value, argument);
        }

        #endregion
    }
}
