/*
 * A WPF drop-down color picker. It opens and closes by toggling IsDropDownOpen and holds subtree
 * mouse capture while open, so clicks outside the control still reach it. Class-level mouse
 * handlers use ControlHelper.IsDescendant to decide whether a capture change or click came from
 * inside the control or its popup. Two static color tables are built once in the static
 * constructor. The Select command writes its Color parameter into the Color property and closes
 * the drop-down.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
	public class ColorSelector : Control
	{
		/// <summary>
		/// Filled by InitializeColors with 40 fixed entries, all fully opaque.
		/// </summary>
		public static readonly Color[] Colors;
		/// <summary>
		/// Holds 216 opaque colors, with each channel taking one of six levels; see
		/// InitializePresetColors for the index layout.
		/// </summary>
		public static readonly Color[] PresetColors;
		public static readonly DependencyProperty IsEnabledAlphaProperty = DependencyProperty.Register("IsEnabledAlpha", typeof(bool), typeof(ColorSelector), new PropertyMetadata(true));
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorSelector), new UIPropertyMetadata(null));
		public static readonly DependencyProperty ColorTemplateProperty = DependencyProperty.Register("ColorTemplate", typeof(DataTemplate), typeof(ColorSelector), new UIPropertyMetadata(null));
		public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ColorSelector), new UIPropertyMetadata(false, OnIsDropDownOpenChanged));
		/// <summary>
		/// Per-instance bindings in BindCommands handle this command; its parameter must be a
		/// Color.
		/// </summary>
		public static RoutedUICommand Select = new RoutedUICommand("选择", "Select", typeof(ColorSelector));

		/// <summary>
		/// Both arrays are allocated here, before their fill methods run, so the fills must stay
		/// after the allocations. Registering the mouse-down handler with handledEventsToo true
		/// means toggling still happens when a template child has already marked the click handled.
		/// </summary>
		static ColorSelector()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorSelector), new FrameworkPropertyMetadata(typeof(ColorSelector)));
			EventManager.RegisterClassHandler(typeof(ColorSelector), Mouse.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture));
			EventManager.RegisterClassHandler(typeof(ColorSelector), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
			Colors = new Color[40];
			InitializeColors();
			PresetColors = new Color[216];
			InitializePresetColors();
		}

		/// <summary>
		/// Runs whenever any element in this control loses mouse capture, and only acts if the
		/// capture did not move back to the picker itself.
		/// </summary>
		private static void OnLostMouseCapture(object sender, MouseEventArgs e)
		{
			ColorSelector picker = (ColorSelector)sender;
			if (Mouse.Captured != picker)
			{
				if (e.OriginalSource == picker)
				{
					// When the picker itself lost capture, it stays open only if the capture moved
					// to one of its own descendants, such as an element inside the popup.
					if (Mouse.Captured == null || !ControlHelper.IsDescendant(picker, Mouse.Captured as DependencyObject))
					{
						picker.ClosePopup();
					}
				}
				else if (ControlHelper.IsDescendant(picker, e.OriginalSource as DependencyObject))
				{
					// When a descendant releases capture while the drop-down is open and nothing
					// else holds it, the picker takes subtree capture back so the next outside
					// click is still routed here.
					if (picker.IsDropDownOpen && Mouse.Captured == null)
					{
						Mouse.Capture(picker, CaptureMode.SubTree);
						e.Handled = true;
					}
				}
				else
				{
					// Capture went to an element outside the picker, so the drop-down closes.
					picker.ClosePopup();
				}
			}
		}

		/// <summary>
		/// Toggling depends on the pointer position relative to the control, so clicks inside the
		/// popup, which fall outside the control's own rectangle, do not toggle it.
		/// </summary>
		private static void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			ColorSelector picker = (ColorSelector)sender;
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				Point position = Mouse.GetPosition(picker);
				if (position.Y >= 0 && position.Y <= picker.ActualHeight && position.X >= 0 && position.X <= picker.ActualWidth)
				{
					picker.IsDropDownOpen = !picker.IsDropDownOpen;
				}
			}
			// Under subtree capture, a click outside the control's subtree arrives with the picker
			// itself as the original source; that case closes the drop-down.
			if (Mouse.Captured == picker && e.OriginalSource == picker)
			{
				picker.ClosePopup();
			}
		}

		private static void InitializeColors()
		{
			Colors[0] = new Color { R = 0, G = 0, B = 0, A = 255 };
			Colors[1] = new Color { R = 153, G = 51, B = 0, A = 255 };
			Colors[2] = new Color { R = 51, G = 51, B = 0, A = 255 };
			Colors[3] = new Color { R = 0, G = 51, B = 0, A = 255 };
			Colors[4] = new Color { R = 0, G = 51, B = 102, A = 255 };
			Colors[5] = new Color { R = 0, G = 0, B = 128, A = 255 };
			Colors[6] = new Color { R = 51, G = 51, B = 153, A = 255 };
			Colors[7] = new Color { R = 51, G = 51, B = 51, A = 255 };
			Colors[8] = new Color { R = 128, G = 0, B = 0, A = 255 };
			Colors[9] = new Color { R = 255, G = 102, B = 0, A = 255 };
			Colors[10] = new Color { R = 128, G = 128, B = 0, A = 255 };
			Colors[11] = new Color { R = 0, G = 128, B = 0, A = 255 };
			Colors[12] = new Color { R = 0, G = 128, B = 128, A = 255 };
			Colors[13] = new Color { R = 0, G = 0, B = 255, A = 255 };
			Colors[14] = new Color { R = 102, G = 102, B = 153, A = 255 };
			Colors[15] = new Color { R = 128, G = 128, B = 128, A = 255 };
			Colors[16] = new Color { R = 255, G = 0, B = 0, A = 255 };
			Colors[17] = new Color { R = 255, G = 153, B = 0, A = 255 };
			Colors[18] = new Color { R = 153, G = 204, B = 0, A = 255 };
			Colors[19] = new Color { R = 51, G = 153, B = 102, A = 255 };
			Colors[20] = new Color { R = 51, G = 204, B = 204, A = 255 };
			Colors[21] = new Color { R = 51, G = 102, B = 255, A = 255 };
			Colors[22] = new Color { R = 128, G = 0, B = 128, A = 255 };
			Colors[23] = new Color { R = 153, G = 153, B = 153, A = 255 };
			Colors[24] = new Color { R = 255, G = 0, B = 255, A = 255 };
			Colors[25] = new Color { R = 255, G = 204, B = 0, A = 255 };
			Colors[26] = new Color { R = 255, G = 255, B = 0, A = 255 };
			Colors[27] = new Color { R = 0, G = 255, B = 0, A = 255 };
			Colors[28] = new Color { R = 0, G = 255, B = 255, A = 255 };
			Colors[29] = new Color { R = 0, G = 204, B = 255, A = 255 };
			Colors[30] = new Color { R = 153, G = 51, B = 102, A = 255 };
			Colors[31] = new Color { R = 192, G = 192, B = 192, A = 255 };
			Colors[32] = new Color { R = 255, G = 153, B = 204, A = 255 };
			Colors[33] = new Color { R = 255, G = 204, B = 153, A = 255 };
			Colors[34] = new Color { R = 255, G = 255, B = 153, A = 255 };
			Colors[35] = new Color { R = 204, G = 255, B = 204, A = 255 };
			Colors[36] = new Color { R = 204, G = 255, B = 255, A = 255 };
			Colors[37] = new Color { R = 153, G = 204, B = 255, A = 255 };
			Colors[38] = new Color { R = 204, G = 153, B = 255, A = 255 };
			Colors[39] = new Color { R = 255, G = 255, B = 255, A = 255 };
		}

		/// <summary>
		/// Index is i*36 + j*6 + k, with j giving red, i giving green and k giving blue. For
		/// example, i=1, j=2, k=3 gives index 51 with R=102, G=51, B=153.
		/// </summary>
		private static void InitializePresetColors()
		{
			byte[] values = { 0, 51, 102, 153, 204, 255 };
			for (byte i = 0; i < 6; i++)
			{
				for (byte j = 0; j < 6; j++)
				{
					for (byte k = 0; k < 6; k++)
					{
						PresetColors[i * 36 + j * 6 + k] = new Color { R = values[j], G = values[i], B = values[k], A = 255 };
					}
				}
			}
		}

		public bool IsEnabledAlpha
		{
			get { return (bool)GetValue(IsEnabledAlphaProperty); }
			set { SetValue(IsEnabledAlphaProperty, value); }
		}

		/// <summary>
		/// The guard avoids a redundant property write, and with it a change callback, when the
		/// drop-down is already closed.
		/// </summary>
		private void ClosePopup()
		{
			if (IsDropDownOpen)
			{
				IsDropDownOpen = false;
			}
		}

		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public DataTemplate ColorTemplate
		{
			get { return (DataTemplate)GetValue(ColorTemplateProperty); }
			set { SetValue(ColorTemplateProperty, value); }
		}

		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		/// <summary>
		/// Opening takes subtree capture so that outside clicks reach OnMouseDown. Closing releases
		/// capture only if this picker holds it, so capture held by another element is left alone.
		/// </summary>
		private static void OnIsDropDownOpenChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ColorSelector picker = (ColorSelector)sender;
			if ((bool)e.NewValue)
			{
				Mouse.Capture(picker, CaptureMode.SubTree);
			}
			else if (Mouse.Captured == picker)
			{
				Mouse.Capture(null);
			}
		}

		private void BindCommands()
		{
			CommandBinding binding = new CommandBinding(Select);
			binding.Executed += Select_Executed;
			binding.CanExecute += Select_CanExecute;
			CommandBindings.Add(binding);
		}

		/// <summary>
		/// A boxed Color parameter enables the command; null or any other type disables it.
		/// </summary>
		private void Select_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = e.Parameter is Color;
		}

		/// <summary>
		/// The parameter is the Color that Select_CanExecute already allowed. Closing the drop-down
		/// afterwards also releases capture through OnIsDropDownOpenChanged.
		/// </summary>
		private void Select_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Color = (Color)e.Parameter;
			ClosePopup();
		}

		public ColorSelector()
		{
			BindCommands();
		}
	}
}
