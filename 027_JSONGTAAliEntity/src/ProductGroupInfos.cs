/*
 * Describes a product group for display in a list, where top-level groups show their name as is
 * and deeper levels are indented.
 */
namespace JSON.GTA.Ali.Entity
{
    public class ProductGroupInfos
    {
        public ProductGroupInfos(int level, long groupId, string groupName)
        {
            this.Level = level;
            this.GroupId = groupId;
            this.GroupName = groupName;
        }

        public int Level { get; private set; }
        public long GroupId { get; private set; }
        public string GroupName { get; private set; }
        public bool IsChild { get; set; }

        public override string ToString()
        {
            if (this.Level == 1)
            {
                return this.GroupName;
            }
            else
            {
                // Any level other than 1, including 0, gets five leading spaces; IsChild plays no
                // part here.
                return "     " + this.GroupName;
            }
        }
    }

}
