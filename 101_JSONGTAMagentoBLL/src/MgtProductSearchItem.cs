/*
 * Provides the nodes of a product search tree, where each node decides through OnFilter whether a
 * product belongs to it. Nodes select products by local status, by a non-blank publish error
 * message, or by category id. Category nodes build themselves recursively to mirror the category
 * tree, and a node with no category collects products that have none. Child nodes are attached
 * after construction by assigning the base Children property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON;
using JSON.GTA.Magento.Entity;
using JSON.GTA.BLL;

namespace JSON.GTA.Magento.BLL
{
    public partial class MgtProductSearchItem : SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>
    {
        /// <summary>
        /// Only code inside this class can create this item, which has no title, uses the Root key,
        /// and accepts every non-null product.
        /// </summary>
        private MgtProductSearchItem()
            : base(null, MgtProductTreeKey.Root, false)
        {
        }

        protected override bool OnFilter(MgtSimpleProduct value)
        {
            return value != null;
        }
    }

    public class MgtProductSearchItemForLocalStatus : SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>
    {
        private MgtProductLocalStatus[] _localStatus;

        public MgtProductSearchItemForLocalStatus(String title, MgtProductTreeKey type,
            SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>[] children, params MgtProductLocalStatus[] localStatus)
            : base(title, type, false)
        {
            // An explicit null array is rejected; a call with no statuses gives an empty array,
            // which makes the filter match nothing.
            if (localStatus == null)
            {
                throw new ArgumentNullException("localStatus");
            }
            _localStatus = localStatus;
            base.Children = children;
        }

        protected override bool OnFilter(MgtSimpleProduct value)
        {
            // For example, statuses {A, B} accept a product whose LocalStatus is B and reject one
            // whose status is C.
            return _localStatus.Contains(value.LocalStatus);
        }
    }

    public class MgtProductSearchItemForPublishFail : SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>
    {
        public MgtProductSearchItemForPublishFail()
            : base(lang.ProductPublishFailTitle, MgtProductTreeKey.ToBeAnnounced, false)
        {
        }

        protected override bool OnFilter(MgtSimpleProduct value)
        {
            // A product counts as failed only when ErrorMessage has a non-whitespace character, so
            // a message of spaces does not count.
            return !String.IsNullOrWhiteSpace(value.ErrorMessage);
        }
    }

    public class MgtProductSearchItemForOnline : MgtProductSearchItemForLocalStatus
    {
        private MgtCategoryBll _bll;

        protected MgtProductSearchItemForOnline(String title, MgtProductTreeKey type,
            SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>[] children, params MgtProductLocalStatus[] localStatus)
            : base(title, type, children, localStatus)
        {
        }

        private void _bll_RootChanged(object sender, EventArgs e)
        {
            RebuildChildren();
        }

        /// <summary>
        /// Replaces the whole child set with one node per top-level category plus a trailing
        /// no-category node; if Root is null, only that trailing node remains.
        /// </summary>
        private void RebuildChildren()
        {
            var list = new List<MgtProductSearchItemForCategory>();
            if (_bll.Root != null)
            {
                foreach (var item in _bll.Root.Children)
                {
                    list.Add(new MgtProductSearchItemForCategory(item));
                }
            }
            list.Add(new MgtProductSearchItemForCategory(null));
            base.Children = list.ToArray();
        }
    }

    public class MgtProductSearchItemForCategory : SearchItemBase<MgtSimpleProduct, MgtProductTreeKey>
    {
        private int? _categoryId;
        public MgtProductSearchItemForCategory(MgtCategory category)
            : base(category == null ? lang.ProductNotCategoryTitle : category.Name, MgtProductTreeKey.Online, true)
        {
            // A null category produces the catch-all node titled from lang.ProductNotCategoryTitle
            // with no category id.
            if (category == null)
            {
                _categoryId = null;
            }
            else
            {
                _categoryId = category.CategoryId;
                if (category.Children != null)
                {
                    // Each child category gets its own node, recursively, so nesting depth follows
                    // the category tree; null Children leaves the base Children unset.
                    var lst = new MgtProductSearchItemForCategory[category.Children.Length];
                    for (int i = 0; i < lst.Length; i++)
                    {
                        lst[i] = new MgtProductSearchItemForCategory(category.Children[i]);
                    }
                    base.Children = lst;
                }
            }
        }

        protected override bool OnFilter(MgtSimpleProduct value)
        {
            // With id 5, a product whose CategoryIds are {3, 5} matches and one with {7} does not,
            // even if 7 is nested under 5; with no id, only null or empty CategoryIds match.
            return _categoryId == null ? value.CategoryIds == null || value.CategoryIds.Length == 0 : value.CategoryIds != null && value.CategoryIds.Contains(_categoryId.Value);
        }
    }
}
