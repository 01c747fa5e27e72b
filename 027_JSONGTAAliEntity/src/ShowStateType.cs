using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Whether a state is shown as a title or an image.
    	/// </summary>
    	public enum ShowStateType
    	{
    	    /// <summary>
    	    /// Title
    	    /// </summary>
    		Title=0,
    	    /// <summary>
    	    /// Image
    	    /// </summary>
    		Image=1,
    	}
}
