/*
 * Adds to the WPF drag thumb a long Position dependency property, which Move steps around a cycle
 * of four values, and two pixel-step properties that default to 1.0. Move reads and writes
 * Position through the property system, so bindings see each step.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SelleVan.Common
{
	public class WheelThumb : Thumb
	{
		private const int ImageCount = 4;

		/// <summary>
		/// The default is boxed as 0L because the property type is long, and WPF rejects a default
		/// value whose type doesn't match.
		/// </summary>
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(long), typeof(WheelThumb), new UIPropertyMetadata((object)0L));

		public static readonly DependencyProperty SmallChangePixelProperty = DependencyProperty.Register("SmallChangePixel", typeof(double), typeof(WheelThumb), new UIPropertyMetadata(1.0));

		public static readonly DependencyProperty LargeChangePixelProperty = DependencyProperty.Register("LargeChangePixel", typeof(double), typeof(WheelThumb), new UIPropertyMetadata(1.0));

		public long Position
		{
			get
			{
				return (long)GetValue(PositionProperty);
			}
			set
			{
				SetValue(PositionProperty, value);
			}
		}

		public double SmallChangePixel
		{
			get
			{
				return (double)GetValue(SmallChangePixelProperty);
			}
			set
			{
				SetValue(SmallChangePixelProperty, value);
			}
		}

		public double LargeChangePixel
		{
			get
			{
				return (double)GetValue(LargeChangePixelProperty);
			}
			set
			{
				SetValue(LargeChangePixelProperty, value);
			}
		}

		public WheelThumb()
		{
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
		}

		/// <summary>
		/// Adds delta, then keeps the remainder after dividing by 4, so Position 3 with delta 2
		/// gives 1. The C# remainder keeps the sign of the sum, so Position 0 with delta -1 gives
		/// -1.
		/// </summary>
		public void Move(long delta)
		{
			Position = (Position + delta) % 4;
		}
	}
}
