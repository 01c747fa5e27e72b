/*
 * Carries the CategoryNotSynced resource text as its message, passed through the base constructor.
 */
namespace JSON.GTA.Ali.Exceptions
{
    using System;
    public class CategoryNotSyncedException : System.Exception
    {
        public CategoryNotSyncedException()
            : base(Entity.RSEntity.CategoryNotSynced)
        {
        }
    }
}
