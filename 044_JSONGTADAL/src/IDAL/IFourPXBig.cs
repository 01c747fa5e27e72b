/*
 * Contract to save one 4PX receipt record and read the records back as an array.
 */
namespace JSON.GTA.DAL.IDAL
{
    using JSON.GTA.Entity.FourPXBig;

    public interface IFourPXBig
    {
        bool Save(FourPXReceiptRecord fourPXReceipt);
        FourPXReceiptRecord[] GetList();
    }
}
