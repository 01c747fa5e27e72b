/*
 * Lets the user pick one of the current shop's product groups from a combo box, loading the group
 * list on a background worker so the UI stays responsive. The constructor starts a load of the
 * stored groups, and the refresh button starts a reload from the store. The completion handler
 * fills the combo box and restores the previously selected id. SelectedGroupId and SelectedGroup
 * are kept in step through their change callbacks, with _isSelfChange stopping each from
 * re-triggering the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    public partial class SelectProductGroup
    {
        public SelectProductGroup()
        {
            _bll = BLL.ProductGroupBLL.EnsureInstance(AppContext.CurrentShop);
            _backgroundWorker = new System.ComponentModel.BackgroundWorker();
            _backgroundWorker.DoWork += this._backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += this._backgroundWorker_RunWorkerCompleted;
            this.InitializeComponent();
            this.refresh.IsRefreshing = true;
            // The refresh indicator stays on until the completion handler clears it.
            _backgroundWorker.RunWorkerAsync(false);
        }

        ~SelectProductGroup()
        {
            this._bll = null;
            _backgroundWorker.DoWork -= this._backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted -= this._backgroundWorker_RunWorkerCompleted;
            _backgroundWorker.Dispose();
            _backgroundWorker = null;
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender,
                                                          System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // If the result is not an IList, the `as` cast yields null, and later id changes then
            // skip the group lookup.
            this._groups = e.Result as IList<Entity.AliProductGroup>;
            // The id is captured before ItemsSource is replaced. WPF only runs the change callback
            // when the value actually differs, so restoring an unchanged id does no lookup.
            long id = SelectedGroupId;
            this.comboBox.ItemsSource = this._groups;

            SelectedGroupId = id;

            this.refresh.IsRefreshing = false;
        }

        void _backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // True reloads from the online store, false reads the locally stored groups; the
            // constructor passes false.
            // the shop's group store (021 ProductGroupBLL): a refresh downloads and stores the groups
            if ((bool)e.Argument)
            {
                this._bll.LoadDatas(true);
                e.Result = this._bll.Datas;
            }
            else
            {
                e.Result = this._bll.Datas;
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws when the worker is already running, so a click during a load
            // is ignored.
            if (_backgroundWorker.IsBusy)
            {
                return;
            }
            this.refresh.IsRefreshing = true;
            _backgroundWorker.RunWorkerAsync(true);
        }

        #region SelectedGroupId

        public static readonly DependencyProperty SelectedGroupIdProperty =
            DependencyProperty.Register("SelectedGroupId", typeof (long), typeof (SelectProductGroup),
                                        new UIPropertyMetadata(0L, _onSelectedGroupIdChanged));

        public long SelectedGroupId
        {
            get { return (long)this.GetValue(SelectedGroupIdProperty); }
            set { this.SetValue(SelectedGroupIdProperty, value); }
        }

        private static void _onSelectedGroupIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SelectProductGroup)d).OnSelectedGroupIdChanged((long)e.NewValue, (long)e.OldValue);
        }

        private void OnSelectedGroupIdChanged(long newValue, long oldValue)
        {
            // This guard skips the lookup while SelectedGroup's callback is writing the id, and
            // also before the first load finishes. For example, for id 5 with no matching group,
            // FirstOrDefault returns null and SelectedGroup becomes null. The flag stops that null
            // from resetting the id to Empty's Id.
            if (!_isSelfChange && this._groups != null)
            {
                _isSelfChange = true;
                this.SelectedGroup = this._groups.FirstOrDefault(g => g.Id == newValue);
                _isSelfChange = false;
            }
        }

        #endregion

        #region SelectedGroup

        public Entity.AliProductGroup SelectedGroup
        {
            get { return (Entity.AliProductGroup)this.GetValue(SelectedGroupProperty); }
            set { this.SetValue(SelectedGroupProperty, value); }
        }

        private static void _onSelectedGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SelectProductGroup)d).OnSelectedGroupChanged((Entity.AliProductGroup)e.NewValue, (Entity.AliProductGroup)e.OldValue);
        }

        private void OnSelectedGroupChanged(Entity.AliProductGroup newValue, Entity.AliProductGroup oldValue)
        {
            if (!_isSelfChange)
            {
                // The flag is set before writing the id, so the id callback does not look the
                // group up again and overwrite the value just set.
                _isSelfChange = true;
                if (newValue != null)
                {
                    SelectedGroupId = newValue.Id;
                }
                else
                {
                    // A cleared selection is stored as the Id of the Empty group rather than left
                    // unchanged.
                    this.SelectedGroupId = Entity.AliProductGroup.Empty.Id;
                }
                _isSelfChange = false;
            }
        }

        /// <summary>
        /// Every instance starts with the same Empty object as its default group.
        /// </summary>
        public static readonly DependencyProperty SelectedGroupProperty =
          DependencyProperty.Register("SelectedGroup", typeof(Entity.AliProductGroup), typeof(SelectProductGroup),
                                      new UIPropertyMetadata(Entity.AliProductGroup.Empty, _onSelectedGroupChanged));

        #endregion

        #region References

        private BLL.ProductGroupBLL _bll;
        private System.ComponentModel.BackgroundWorker _backgroundWorker;
        private IList<Entity.AliProductGroup> _groups;
        /// <summary>
        /// This is true only while one selection callback is writing the other property.
        /// </summary>
        private bool _isSelfChange = false;

        #endregion
    }
}
