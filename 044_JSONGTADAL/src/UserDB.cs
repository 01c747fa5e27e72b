/*
 * Entity Framework context for the local user database, opened with
 * AppContext.UserDBConnectionString and exposing four tables as DbSet properties.
 */
using System;
using JSON.GTA.Entity;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// 本地数据库DB
    /// </summary>
    public class UserDB: DbContext
    {
        public UserDB()
            : base(AppContext.UserDBConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throws whenever Entity Framework tries to build this context's model from code, so
            // the model must come from elsewhere.
            throw new UnintentionalCodeFirstException();
        }

        public DbSet<LOCAL_USER> LOCAL_USER { get; set; }

        public DbSet<ONLINE_SHOP> ONLINE_SHOP { get; set; }

        public DbSet<USER_SHOP> USER_SHOP { get; set; }

        public DbSet<SHOP_DBS> SHOP_DBS { get; set; }
    }
}
