using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// The program's shared lists that windows bind to directly (017 SelectMarks lists
    /// DataStorage.Marks): Marks is the member's marks as 035 MarkBLL loaded them (MarkBLL.Items
    /// hands its list on here whenever it is set).
    /// </summary>
    public static class DataStorage
    {
        private static ObservableCollection<MemberMark> _marks = new ObservableCollection<MemberMark>();

        public static ObservableCollection<MemberMark> Marks
        {
            get { return _marks; }
            set { _marks = value ?? new ObservableCollection<MemberMark>(); }
        }
    }
}
