/*
 * Gives the machine a lasting GUID stored in the settings folder and passes it, upper-cased, to
 * the account DAL's system check.
 */
using System;
using System.Text;
using System.IO;
using JSON.GTA.DAL;

namespace JSON.GTA.BLL
{
    public class LocalConfigurationBLL
    {

        /// <summary>
        /// 检查系统32位id
        /// </summary>
        public void CheckSystem()
        {
            JSON.GTA.DAL.DALFactory.EnsureInstance().CreateAccountDAL().ChcekSystem(GetSystemId().ToString().ToUpper());
        }

      
        public Guid GetSystemId()
        {
            var path = Path.Combine(AppUtility.SettingsPath, "LocalSystemId.dat");
            Guid id;
            // An existing, parsable file is reused; otherwise a new GUID overwrites the file, so
            // the id stays the same across runs.
            if (File.Exists(path) && Guid.TryParse(File.ReadAllText(path, Encoding.UTF8), out id))
                return id;

            id = Guid.NewGuid();
            File.WriteAllText(path, id.ToString(), Encoding.UTF8);
            return id;
        }



    }
}
