/*
 * Declares a class with only an empty constructor and no members.
 */
using JSON.GTA.Exceptions;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.AliAPI
{
    public class NotFindProductException
    {
        public NotFindProductException()
        {
        }
    }
}
