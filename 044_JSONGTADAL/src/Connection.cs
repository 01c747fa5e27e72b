/*
 * Supplies the user database connection string, read from the ConnUserDB configuration entry and
 * formatted with AppContext.ExecPath.
 */
using System;
using System.Configuration;

namespace JSON.GTA.DAL
{
    public class Connection
    {
        public static string UserDBConnectionString { 
            get { return string.Format(ConfigurationManager.ConnectionStrings["ConnUserDB"].ConnectionString, AppContext.ExecPath); }
        }
    }
}
