/*
 * Four estimate options pairing cost or sell with fixed or temp, numbered 0 to 3.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
	public enum SelectEstimateType
	{
		cost_fixed,
		sell_temp,
		cost_temp,
		sell_fixed
	}
}
