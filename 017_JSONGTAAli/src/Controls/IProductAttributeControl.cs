/*
 * Contract for attribute controls that can load the child attributes of a chosen attribute value.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
	internal interface IProductAttributeControl
	{
		void LoadChildAttributes(AliProductAttributeValue2 value);
	}
}
