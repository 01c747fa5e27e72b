namespace JSON.GTA.Magento.Entity
{
    /// <summary>
     /// Magento category class.
     /// </summary>
    public class MgtCategory
    {
        /// <summary>
        /// Backing field for Children so the setter can keep each child's Parent in step with the
        /// array that holds it.
        /// </summary>
        private MgtCategory[] _children;

        /// <summary>
        /// Gets or sets the category ID.
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// Gets the parent node.
        /// </summary>
        public MgtCategory Parent { get; private set; }

        /// <summary>
        /// Gets or sets category is active or not.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the category name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the display position.
        /// </summary>
        public int Postion { get; set; }

        /// <summary>
        /// Gets or sets the category level.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets the level path.
        /// </summary>
        public string LevelPath { get; set; }

        /// <summary>
        /// Gets or sets the children category nodes.
        /// </summary>
        public MgtCategory[] Children
        {
            get
            {
                return _children;
            }
            set
            {
                // Detach the old children first, so nodes dropped from the tree no longer point
                // back at this category.
                if (this._children != null)
                {
                    foreach (MgtCategory child in this._children)
                    {
                        child.Parent = null;
                    }
                }

                this._children = value;

                if (this._children != null)
                {
                    foreach (MgtCategory child in this._children)
                    {
                        // Parent has a private setter, so assigning Children is the only way a
                        // node gets a parent. A node placed under two categories keeps only the
                        // last one.
                        child.Parent = this;
                    }
                }
            }
        }

        /// <summary>
        /// Try get category by ID.
        /// </summary>
        /// <param name="id">Category ID.</param>
        /// <param name="category">Output category object.</param>
        /// <returns>IF the category can be found return true, otherwise return false.</returns>
        public bool TryGetCategoryById(int id, out MgtCategory category)
        {
            // Depth-first search over descendants only. This node's own CategoryId is never
            // compared, so searching the root for its own ID returns false.
            if (this.Children != null)
            {
                foreach (MgtCategory child in this.Children)
                {
                    if (child.CategoryId == id)
                    {
                        category = child;
                        return true;
                    }

                    // The recursive call writes category even when it fails, so the result is only
                    // meaningful when true is returned.
                    if (child.TryGetCategoryById(id, out category))
                    {
                        return true;
                    }
                }
            }

            // Out parameters must be assigned on every path, so a miss yields null.
            category = null;
            return false;
        }
    }
}
