/*
 * Plain data holder for a buyer's login, name, country, email, message and read counts, optional
 * group id and account level; it has no behavior of its own.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    [Serializable]
    public class AliBuyerPersonInfoTemp
    {
        public string LoginId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Country { get; set; }

        public string Email { get; set; }

        public int MsgCount { get; set; }

        public int MsgReadCount { get; set; }

        public long? GroupId { get; set; }

        public string AccountLevel { get; set; }
    }
}
