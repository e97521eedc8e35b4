using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using SelleVan.Common;
using SelleVan.Editing;
using DTTextEdit;
using FXPropertyTextPreSetting = SelleVan.Editing.Serialization.FXPropertyTextPreSetting;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The text styles of the font panel: the styles that come with the effects and the user's own,
    /// and the thumbnail of a new style.
    /// </summary>
    public partial class FontPropertyViewModel
    {
        /// <summary>
        /// Builds the style list: the current style first, then the styles of the effects library
        /// (read from its style file when it is there) and the user's saved styles, newest first.
        /// </summary>
        private void LoadPreSetting()
        {
            // The list is rebuilt on every load, and index 0 is always the current style, with an
            // empty thumbnail name and not marked custom.
            _preSettingStyles = new ObservableCollection<TextPreSetting>();

            FXPropertyTextPreSetting current = new FXPropertyTextPreSetting();
            // SyncPreSetting marks the record itself custom, even though the entry that wraps it
            // is marked not custom.
            SyncPreSetting(ref current);
            _preSettingStyles.Add(new TextPreSetting(this, string.Empty) { TextSetting = current, IsCustom = false });

            // A missing or unreadable style file gives an empty list rather than null, so the
            // library loop below adds nothing.
            _preSettings = ReadPreSettings(_xmlPath) ?? new List<FXPropertyTextPreSetting>();
            LoadCustomerPreSetting();
            // The user's styles are added before the library ones. Their thumbnails are read from
            // the custom text folder.
            if (_customerPreSettings != null)
            {
                foreach (FXPropertyTextPreSetting setting in _customerPreSettings)
                {
                    _preSettingStyles.Add(new TextPreSetting(this, setting.Thumbnails)
                    {
                        TextSetting = setting,
                        IsCustom = true,
                        Thumbnail = LocImage.BitmapFromUri(new Uri(AppData.AppCustomTextFolder + "\\" + setting.Thumbnails))
                    });
                }
            }

            string folder = Path.GetDirectoryName(_xmlPath);
            // Library thumbnails are read from the folder of the style file; a style with no
            // thumbnail name gets no image.
            foreach (FXPropertyTextPreSetting setting in _preSettings)
            {
                _preSettingStyles.Add(new TextPreSetting(this, setting.Thumbnails)
                {
                    TextSetting = setting,
                    IsCustom = false,
                    Thumbnail = string.IsNullOrEmpty(setting.Thumbnails) ? null : LocImage.BitmapFromUri(new Uri(Path.Combine(folder, setting.Thumbnails)))
                });
            }
        }

        /// <summary>
        /// Copies the current text style (its text property and font) into a style record.
        /// </summary>
        private void SyncPreSetting(ref FXPropertyTextPreSetting preSetting)
        {
            // IsCustom is set before the null check, so with no text item the record stays empty
            // but still custom.
            preSetting.IsCustom = true;
            if (_textItem == null)
            {
                return;
            }

            // Only the first text property counts. It is cloned, while FontInfo is assigned as it
            // is.
            foreach (FXProperty property in _textItem.TextEffectProperty.Properties)
            {
                FXPropertyText text = property as FXPropertyText;
                if (text != null)
                {
                    preSetting.Property = (FXPropertyText)text.Clone();
                    preSetting.FontInfo = text.FontInfo;
                    break;
                }
            }
        }

        /// <summary>
        /// Draws a sample text in the current font and fill colour, centred, for the thumbnail of a
        /// saved style.
        /// </summary>
        private System.Drawing.Bitmap RenderNewStyleText(string text, DTTextBox textBox, bool useFont, bool useColor, int width, int height)
        {
            // The caller owns the returned bitmap and has to dispose it.
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.Clear(System.Drawing.Color.Transparent);
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

                float size;
                // Parsed with the invariant culture, so "12.5" reads the same in every locale;
                // text that is not a number, or a size of zero or less, falls back to 24.
                if (!float.TryParse(SelectedFontSize, NumberStyles.Float, CultureInfo.InvariantCulture, out size) || size <= 0)
                {
                    size = 24;
                }
                // Without useFont, or with no family selected, the generic sans serif family is
                // used.
                string family = useFont && !string.IsNullOrEmpty(SelectedFontFamily) ? SelectedFontFamily : System.Drawing.FontFamily.GenericSansSerif.Name;
                System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
                // Only bold and italic carry over; any other FX style flags are ignored.
                if ((SelectedFontStyle & FXFontStyle.FXBold) != 0)
                {
                    style |= System.Drawing.FontStyle.Bold;
                }
                if ((SelectedFontStyle & FXFontStyle.FXItalic) != 0)
                {
                    style |= System.Drawing.FontStyle.Italic;
                }

                // White unless useColor is set and a text property exists; the first text
                // property's colour wins.
                System.Drawing.Color color = System.Drawing.Color.White;
                if (useColor && _textItem != null)
                {
                    foreach (FXProperty property in _textItem.TextEffectProperty.Properties)
                    {
                        FXPropertyText textProperty = property as FXPropertyText;
                        if (textProperty != null)
                        {
                            // The colour is read as a Win32 COLORREF (0x00BBGGRR), so 0x0000FF
                            // gives red.
                            color = System.Drawing.ColorTranslator.FromWin32((int)textProperty.Color);
                            break;
                        }
                    }
                }

                // The size is in pixels and capped at 60% of the height, e.g. a 40-pixel-high
                // bitmap caps a 30-pixel font at 24.
                using (System.Drawing.Font font = new System.Drawing.Font(family, Math.Min(size, height * 0.6f), style, System.Drawing.GraphicsUnit.Pixel))
                using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(color))
                using (System.Drawing.StringFormat format = new System.Drawing.StringFormat())
                {
                    format.Alignment = System.Drawing.StringAlignment.Center;
                    format.LineAlignment = System.Drawing.StringAlignment.Center;
                    graphics.DrawString(text, font, brush, new System.Drawing.RectangleF(0, 0, width, height), format);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Null when the file is missing, holds no list, or XmlSerializer throws
        /// InvalidOperationException, which is how it reports malformed XML; other exceptions, such
        /// as IO errors, reach the caller.
        /// </summary>
        private static List<FXPropertyTextPreSetting> ReadPreSettings(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return new XmlSerializer(typeof(List<FXPropertyTextPreSetting>)).Deserialize(stream) as List<FXPropertyTextPreSetting>;
                }
            }
            catch (InvalidOperationException ex)
            {
                NVTrace.ExceptionOutput(ex);
                return null;
            }
        }
    }
}
