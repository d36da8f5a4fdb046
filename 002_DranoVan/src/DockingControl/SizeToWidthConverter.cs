/*
 * Keeps two grid lengths in step for a list of SplitterGrid items. Size is the stored star weight,
 * and DisplaySize is that weight scaled by the space left after absolute-sized items. Changes to
 * Items, ActualSize or Size recompute DisplaySize, while a change to DisplaySize recomputes Size,
 * and each conversion inverts the other. Convert and ConvertBack hand their value through
 * unchanged, so the work happens in the property callbacks.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using CalvaZa.Tools;

namespace DranoVan.DockingControl
{
	class SizeToWidthConverter : Freezable, IValueConverter
	{

		#region Dependency Properties

		public IList Items
		{
			get { return (IList)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}
		public static DependencyProperty ItemsProperty =
			DependencyProperty.Register(nameof(Items), typeof(IList), typeof(SizeToWidthConverter),
			new PropertyMetadata(null, new PropertyChangedCallback(ItemsPropertyChanged)));

		public double ActualSize
		{
			get { return (double)GetValue(ActualSizeProperty); }
			set { SetValue(ActualSizeProperty, value); }
		}
		public static DependencyProperty ActualSizeProperty =
			DependencyProperty.Register(nameof(ActualSize), typeof(double), typeof(SizeToWidthConverter),
			new PropertyMetadata(double.NaN, new PropertyChangedCallback(ActualSizePropertyChanged)));

		public GridLength Size
		{
			get { return (GridLength)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}
		public static DependencyProperty SizeProperty =
			DependencyProperty.Register(nameof(Size), typeof(GridLength), typeof(SizeToWidthConverter),
			new PropertyMetadata(GridLength.Auto, new PropertyChangedCallback(SizePropertyChanged)));

		public GridLength DisplaySize
		{
			get { return (GridLength)GetValue(DisplaySizeProperty); }
			set { SetValue(DisplaySizeProperty, value); }
		}
		public static DependencyProperty DisplaySizeProperty =
			DependencyProperty.Register(nameof(DisplaySize), typeof(GridLength), typeof(SizeToWidthConverter),
			new PropertyMetadata(GridLength.Auto, new PropertyChangedCallback(DisplaySizePropertyChanged)));


		#endregion
		#region Property Changed Callback Functions

		/// <summary>
		/// Items changed
		/// </summary>
		private static void ItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var converter = d as SizeToWidthConverter;
			if (converter == null) return;
			converter.SizeToDisplaySize();
		}

		/// <summary>
		/// ActualSize changed
		/// </summary>
		private static void ActualSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var converter = d as SizeToWidthConverter;
			if (converter == null) return;
			converter.SizeToDisplaySize();
		}

		/// <summary>
		/// Size changed
		/// </summary>
		private static void SizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var converter = d as SizeToWidthConverter;
			if (converter == null) return;
			converter.SizeToDisplaySize();
		}


		/// <summary>
		/// DisplaySize changed
		/// </summary>
		private static void DisplaySizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var converter = d as SizeToWidthConverter;
			if (converter == null) return;
			converter.DisplaySizeToSize();
		}
		#endregion

		#region IValueConverter Implementation
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double totalSize = 0;
			if (Items != null)
			{
				foreach (SplitterGrid child in Items)
					if (child != null) totalSize += child.Size.Value;
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}
		#endregion

		#region Freezable Implementation
		protected override Freezable CreateInstanceCore()
		{
			return this;
		}
		#endregion

		#region Conversion Functions
		private double dFullSize = double.NaN;
		/// <summary>
		/// Sets the "DisplaySize" based on "Size".
		/// </summary>
		private bool SizeToDisplaySize()
		{
			//need measured size
			if (Items == null || double.IsNaN(ActualSize)) return false;

			// Returns false and changes nothing until Items and a measured ActualSize exist; every
			// other path returns true.
			double width;
			// An absolute size passes straight through; the DisplaySize change then runs
			// DisplaySizeToSize, which writes the same value back to Size, so no further callback
			// fires.
			if (Size.IsAbsolute) //the user is using definite sizes
			{
				DisplaySize = Size;
				return true;
			}
			else
			{
				// Each non-null entry of Items must be a SplitterGrid, or the loop casts throw.
				// Example: with ActualSize 600, one absolute item of 100 and two star items, and
				// Size 2*, the width is 600 - 100 = 500, then 500 / 3 * 2 = 333.33*. Every item
				// counts in the division, absolute ones included.
				width = ActualSize;
				if (double.IsNaN(dFullSize))
				{
					dFullSize = 0;
					foreach (SplitterGrid child in Items)
						if (child != null && !child.Size.IsAbsolute) dFullSize += child.Size.Value;
				}
				//subtract out the absolute width columns
				foreach (SplitterGrid child in Items)
					if (child != null && child.Size.IsAbsolute) width -= child.Size.Value;

				// When absolute items use up all the space, the width becomes the item count, so
				// the division leaves DisplaySize equal to Size.
				if (Math.Abs(width) < GlobalConstants.epsilon) width = Items.Count;
				width = width / Items.Count * Size.Value;

				// Skipping near-equal values stops the two callbacks from setting each other again
				// and again over rounding differences.
				if (Math.Abs(width - DisplaySize.Value) < GlobalConstants.epsilon) return true;
				DisplaySize = new GridLength(width, GridUnitType.Star);
				return true;
			}
		}

		/// <summary>
		/// Sets the "Size" based on "DisplaySize".
		/// </summary>
		private bool DisplaySizeToSize()
		{
			//need measured size
			if (Items == null || double.IsNaN(ActualSize)) return false;

			double width;
			if (Size.IsAbsolute) //the user is using definite sizes
			{
				Size = DisplaySize;
				return true;
			}
			else
			{
				width = ActualSize;
				//subtract out the absolute width columns
				foreach (SplitterGrid child in Items)
					if (child != null && child.Size.IsAbsolute) width -= child.Size.Value;
				if (Math.Abs(width) < GlobalConstants.epsilon) width = Items.Count;
				// This is the inverse of SizeToDisplaySize: with the same example, 333.33 * 3 /
				// 500 gives back 2*.
				width = DisplaySize.Value * Items.Count / width; ;

				// This near-equal check likewise keeps the Size callback from sending the value
				// back to DisplaySize.
				if (Math.Abs(width - Size.Value) < GlobalConstants.epsilon) return true;
				Size = new GridLength(width, GridUnitType.Star);
				return true;
			}
		}
		#endregion
	}
}
