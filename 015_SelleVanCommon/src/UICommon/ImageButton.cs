/*
 * A Button that carries two images, SourceNormal and SourceGray, as dependency properties that a
 * style or template can bind to; the class itself has no logic choosing between them.
 */
namespace SelleVan.Common
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	public class ImageButton : Button
	{
		public System.Windows.Media.ImageSource SourceNormal
		{
			get => this.GetValue(ImageButton.SourceNormalProperty) as ImageSource;
			set => this.SetValue(ImageButton.SourceNormalProperty, value);
		}
		public System.Windows.Media.ImageSource SourceGray
		{
			get => this.GetValue(ImageButton.SourceGrayProperty) as ImageSource;
			set => this.SetValue(ImageButton.SourceGrayProperty, value);
		}

		static ImageButton()
		{
			ImageButton.SourceNormalProperty = DependencyProperty.Register("SourceNormal", typeof(ImageSource), typeof(ImageButton));
			ImageButton.SourceGrayProperty = DependencyProperty.Register("SourceGray", typeof(ImageSource), typeof(ImageButton));

			// Points the default style lookup at ImageButton, so its look comes from a style keyed
			// on this type rather than on Button.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
		}

		public static readonly DependencyProperty SourceNormalProperty;
		public static readonly DependencyProperty SourceGrayProperty;
	}
}
