/*
 * Tree-walking helpers that climb from an element toward its ancestors, using visual or content
 * parents and crossing from popup content back to the element that hosts the popup.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.ControlLibrary
{
	public class ControlHelper
	{
		/// <summary>
		/// Climbs from node upward and returns true once it meets reference. It returns false for a
		/// null node or when the chain ends.
		/// </summary>
		internal static bool IsDescendant(DependencyObject reference, DependencyObject node)
		{
			DependencyObject current = node;
			while (current != null)
			{
				if (current == reference)
				{
					return true;
				}
				FrameworkElement e = current as FrameworkElement;
				// Popup content lives in a separate visual tree, so the walk jumps to the popup's
				// own parent, or to its PlacementTarget when the popup has no parent.
				if (e != null && e.Parent is Popup)
				{
					Popup p = e.Parent as Popup;
					current = p;
					if (p != null)
					{
						current = p.Parent;
						if (current == null)
						{
							current = p.PlacementTarget;
						}
					}
				}
				else
				{
					current = FindParent(current);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the visual parent for Visual and Visual3D objects. For content elements it
		/// returns the content parent, falling back to the logical Parent of a
		/// FrameworkContentElement. Any other object yields null.
		/// </summary>
		public static DependencyObject FindParent(DependencyObject o)
		{
			DependencyObject v = o as Visual;
			if (v == null)
			{
				v = o as Visual3D;
			}
			ContentElement ce = v == null ? o as ContentElement : null;
			if (ce != null)
			{
				o = ContentOperations.GetParent(ce);
				if (o != null)
				{
					return o;
				}
				FrameworkContentElement fce = ce as FrameworkContentElement;
				if (fce != null)
				{
					return fce.Parent;
				}
			}
			else if (v != null)
			{
				return VisualTreeHelper.GetParent(v);
			}
			return null;
		}

		/// <summary>
		/// The search starts at the parent of o, so passing a Window itself does not return that
		/// window.
		/// </summary>
		public static Window FindWindow(DependencyObject o)
		{
			DependencyObject current = FindParent(o);
			while (current != null && !(current is Window))
			{
				current = FindParent(current);
			}
			return current as Window;
		}
	}
}
