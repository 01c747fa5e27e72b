/*
 * Selectable date ranges, each labeled through a Display attribute whose Name is a key looked up
 * in the Resource.Keywords resource type rather than literal text.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary
{
    public enum DateTimeRangKind
    {
        /// <summary>
        /// All = 0 is also the default value of any unassigned field of this type.
        /// </summary>
        [Display(Name = "All", ResourceType = typeof(Resource.Keywords))]
        All = 0,
        [Display(Name = "DateTimeKindForADays", ResourceType = typeof(Resource.Keywords))]
        ADays = 1,
        [Display(Name = "DateTimeKindForThreeDays", ResourceType = typeof(Resource.Keywords))]
        ThreeDays = 2,
        [Display(Name = "DateTimeKindForAWeek", ResourceType = typeof(Resource.Keywords))]
        AWeek = 3,
        [Display(Name = "DateTimeKindForAMonths", ResourceType = typeof(Resource.Keywords))]
        AMonths = 4,
        [Display(Name = "Custom", ResourceType = typeof(Resource.Keywords))]
        Custom = 5
    }
}
