/*
 * Lists the picture sizes a product image can take, stored in a byte, each a square size in pixels
 * named in its display text.
 */
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Values run 1 to 7 from smallest to largest, e.g. Five = 5 shows as 150 × 150; no member
    	/// is 0, so a default value matches no name.
    	/// </summary>
    	public enum ProductPictureSize : byte
        {
            /// <summary>
            /// One 60 × 60
            /// </summary>
            [Display(Name = "60 × 60")]
            One = 1,
            /// <summary>
            /// Two 80 × 80
            /// </summary>
            [Display(Name = "80 × 80")]
            Two = 2,
            /// <summary>
            /// Three 100 × 100
            /// </summary>
            [Display(Name = "100 × 100")]
            Three = 3,
            /// <summary>
            /// Four 120 × 120
            /// </summary>
            [Display(Name = "120 × 120")]
            Four = 4,
            /// <summary>
            /// Five 150 × 150
            /// </summary>
            [Display(Name = "150 × 150")]
            Five = 5,
            /// <summary>
            /// Six 300 × 300
            /// </summary>
            [Display(Name = "300 × 300")]
            Six = 6,
            /// <summary>
            /// Seven 400 × 400
            /// </summary>
            [Display(Name = "400 × 400")]
            Seven = 7,
        }
}
