/*
 * Builds a search tree over an image bank: CreateSearchRootItem makes an image-bank root and a
 * product root, and group nodes hang beneath the image-bank root. Setting CurrentShop on the
 * image-bank root fetches that shop's ImageBank and mirrors its Groups collection into ChildNodes
 * recursively, keeping the tree in step through CollectionChanged or, if groups are not loaded
 * yet, through LoadedGroups. Filter decides whether an image belongs to a node by its type and
 * group. LoadDatas and the RefreshGroup command queue or start online fetches of images and groups
 * for the current shop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;

using System.Threading;
using JSON.GTA.Commands;
using JSON.GTA.Utilities;
using JSON.GTA.Tasks;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    public class ImageGroupSearchItem : SearchItem
    {
		/// <summary>
        /// Gets the type of the image.
        /// </summary>
        /// <value>The type of the image.</value>
        public ImageType ImageType { get; private set; }

        SynchronizationContext _currentSynchronizationContext = SynchronizationContext.Current;

        /// <summary>
        /// True only for nodes made by the ImageType constructor; only those nodes bind an
        /// ImageBank when CurrentShop changes.
        /// </summary>
        bool isTopLevel = false;
        /// <summary>
        /// Null on root nodes, so Filter and LoadDatas use it to tell a group node from a root.
        /// </summary>
        AliImageGroup _imageGroup = null;

        /// <summary>
        /// Cleared only for the product root, which CanRefreshDatas then reports as not
        /// refreshable.
        /// </summary>
        bool _canRefreshDatas = true;

        /// <summary>
        /// Group node: Tag holds the group object itself, which RemoveChildNodes compares against
        /// to find the node to drop. Group nodes are always of the Image type.
        /// </summary>
        private ImageGroupSearchItem(AliImageGroup imageGroup)
        {
            Tag = _imageGroup = imageGroup;
            ImageType = ImageType.Image;

            IsExpanded = false;
        }

        /// <summary>
        /// Root node: Tag is a localized label; an ImageType other than Image or Product leaves Tag
        /// unset.
        /// </summary>
        private ImageGroupSearchItem(ImageType imageType)
        {
            ImageType = imageType;
            isTopLevel = true;

            switch (imageType)
            {
                case ImageType.Image:
                    Tag = lang.ImageBankSearchItemTag;
                    break;
                case ImageType.Product:
                    Tag = lang.PorductImageSearchItemTag;
                    _canRefreshDatas = false;
                    break;
                default:
                    break;
            }
        }

        ImageBank _imageBankBLL = null;
        /// <summary>
        /// Changing the bank unhooks CollectionChanged from the old bank's Groups and clears
        /// ChildNodes before building from the new one, so groups from two shops are never mixed
        /// and the old collection stops updating this node.
        /// </summary>
        public ImageBank ImageBankBLL
        {
            get
            {
                return _imageBankBLL;
            }
            private set
            {
                if (_imageBankBLL != value)
                {

                    if (_imageBankBLL != null && _imageBankBLL.Groups != null)
                    {
                        _imageBankBLL.Groups.CollectionChanged -= Groups_CollectionChanged;
                        ChildNodes.Clear();
                    }

                    _imageBankBLL = value;
                    if (_imageBankBLL != null)
                    {
                        if (_imageBankBLL.Groups != null)
                        {
                            AddChildNodes(_imageBankBLL.Groups);
                            _imageBankBLL.Groups.CollectionChanged += Groups_CollectionChanged;
                        }
                        else
                        {
                            // Groups are not loaded yet, so the tree is filled later by
                            // _imageBankBLL_LoadedGroups.
                            _imageBankBLL.LoadedGroups += new EventHandler(_imageBankBLL_LoadedGroups);
                        }
                    }

                    OnPropertyChanged("ImageBankBLL");
                }

                _imageBankBLL = value;
            }
        }

        /// <summary>
        /// Builds child nodes from the freshly loaded groups and subscribes to later changes; when
        /// the bank holds no groups, it queues a TaskEngine task that runs GetOnlineAllGroups for
        /// the current shop.
        /// </summary>
        void _imageBankBLL_LoadedGroups(object sender, EventArgs e)
        {
            AddChildNodes(_imageBankBLL.Groups);
            _imageBankBLL.Groups.CollectionChanged += Groups_CollectionChanged;
            if (_imageBankBLL.Groups.Count <= 0)
            {
                String SyncProductGroupdDesc = String.Format(lang.SyncImageGroups, CurrentShop);
                GTATask updateTask = new GTATask(SyncProductGroupdDesc, new Func<IList<AliImageGroup>>(_imageBankBLL.GetOnlineAllGroups), false, true);
                TaskEngine.AddTask(updateTask);
            }
        }

        /// <summary>
        /// Reset clears every node; for Reset, OldItems and NewItems are null and both helpers skip
        /// them. A Replace of group A by group B removes A's node and appends B's node at the end
        /// rather than in A's place.
        /// </summary>
        private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ChildNodes.Clear();
            }

            RemoveChildNodes(e.OldItems);

            AddChildNodes(e.NewItems);
        }

        public override ONLINE_SHOP CurrentShop
        {
            get
            {
                return base.CurrentShop;
            }
            set
            {
                if (base.CurrentShop != value)
                {
                    base.CurrentShop = value;
                    // Only the image-bank root binds a bank; group nodes just store the shop, and
                    // the product root has none. A null shop leaves the previous bank in place.
                    if (isTopLevel)
                    {
                        if (ImageType == Entity.ImageType.Image)
                        {
                            if (value != null)
                            {
                                ImageBankBLL = ImageBank.EnsureInstance(value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursive: each group becomes a node carrying this node's shop, and that group's
        /// ChildGroups become its nested nodes. Child nodes are not top-level, so giving them the
        /// shop does not load another bank.
        /// </summary>
        private void AddChildNodes(System.Collections.IEnumerable groups)
        {
            if (groups != null)
            {
                foreach (var childGroup in groups)
                {
                    var childItem = new ImageGroupSearchItem(childGroup as AliImageGroup);
                    childItem.CurrentShop = CurrentShop;
                    childItem.AddChildNodes((childGroup as AliImageGroup).ChildGroups);
                    ChildNodes.Add(childItem);
                }
            }
        }

        /// <summary>
        /// For each removed group, deletes the first direct child whose Tag matches it; only this
        /// level is searched, not nested nodes.
        /// </summary>
        private void RemoveChildNodes(System.Collections.IEnumerable groups)
        {
            if (groups != null)
            {
                foreach (var group in groups)
                {
                    for (int i = 0; i < ChildNodes.Count; i++)
                    {
                        if (ChildNodes[i].Tag == group)
                        {
                            ChildNodes.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Root nodes accept every image of their type, and product images always pass on a product
        /// node. A group node accepts an image in its own group or in any descendant group: for
        /// node group 5 with child group 7, an image with GroupID 7 fails the first check but
        /// passes through the child, so the result is true. Anything that is not an AliImage is
        /// rejected.
        /// </summary>
        public override bool Filter(object value)
        {
            if (value is AliImage)
            {
                var image = value as AliImage;
                if (image.ImageType == ImageType)
                {
                    if (image.ImageType == Entity.ImageType.Image && _imageGroup != null)
                    {
                        if (image.GroupID == _imageGroup.GroupId)
                        {
                            return true;
                        }

                        if (ChildNodes != null)
                        {
                            foreach (var childNode in ChildNodes)
                            {
                                if (childNode.Filter(value))
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Works only for Image nodes with a shop; without isRefresh it queues nothing and returns
        /// null. The label is NoGroup for group id 0, the group name for positive ids, and AllGroup
        /// for the root or any negative id. A group node fetches just that group's images, while
        /// the root fetches all images.
        /// </summary>
        protected override GTATask LoadDatas(bool isRefresh)
        {
            if (ImageType == Entity.ImageType.Image)
            {
                if (CurrentShop != null)
                {
                    GTATask updateTask = null;

                    if (isRefresh)
                    {
                        String groupName = lang.AllGroup;
                        if (_imageGroup != null && _imageGroup.GroupId == 0L)
                        {
                            groupName = lang.NoGroup;
                        }
                        else if (_imageGroup != null && _imageGroup.GroupId > 0L)
                        {
                            groupName = _imageGroup.Name;
                        }
                        String GotoGroupOnceImageSyncDesc = String.Format(lang.GroupImageSync, CurrentShop, groupName);
                        if (_imageGroup != null)
                        {
                            updateTask = new GTATask(GotoGroupOnceImageSyncDesc, new Func<AliImageGroup, GTATask, IList<AliImage>>(ImageBank.EnsureInstance(CurrentShop).GetOnlineGroupImages), true, true, _imageGroup);
                        }
                        else
                        {
                            updateTask = new GTATask(GotoGroupOnceImageSyncDesc, new Func<GTATask, IList<AliImage>>(ImageBank.EnsureInstance(CurrentShop).GetOnlineAllImages), true, true);
                        }
                        TaskEngine.AddTask(updateTask);
                    }

                    return updateTask;
                }
            }
            return null;
        }

        public override bool CanRefreshDatas
        {
            get
            {
                return _canRefreshDatas;
            }
        }

        /// <summary>
        /// The image-bank root starts selected; neither root has a shop, and so no groups, until
        /// CurrentShop is set.
        /// </summary>
        public static SearchItem CreateSearchRootItem()
        {
            return new SearchItem
            {
                ChildNodes = {
                    new ImageGroupSearchItem(ImageType.Image){IsSelected = true},
                    new ImageGroupSearchItem(ImageType.Product),
                }
            };
        }

        /// <summary>
        /// One static command shared by all nodes; the node to refresh is passed as the command
        /// parameter.
        /// </summary>
        public static readonly RelayCommand<ImageGroupSearchItem> RefreshGroup = new RelayCommand<ImageGroupSearchItem>(RefreshGroupExecuted, null);

        private static void RefreshGroupExecuted(ImageGroupSearchItem item)
        {
            item.RefreshGroupMethod();
        }

        /// <summary>
        /// Only a node with a bank, which means the image-bank root after a shop is set, does
        /// anything; the group fetch runs through ThreadProxy.AsyncExecuted instead of inline, and
        /// changes the bank makes to Groups reach the tree through Groups_CollectionChanged.
        /// </summary>
        private void RefreshGroupMethod()
        {
            if (ImageBankBLL != null)
            {
                ThreadProxy.AsyncExecuted(new Action(() => ImageBankBLL.GetOnlineAllGroups()));
            }
        }
    }
}
