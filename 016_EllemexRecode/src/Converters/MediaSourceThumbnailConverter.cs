/*
 * Produces the image shown for a media job. It uses the video media info's own thumbnail when
 * there is one, and otherwise the thumbnail cache. When neither yields an image, it returns an
 * audio or video placeholder loaded from the RecodeCore assembly resources. A null converter
 * parameter selects the larger placeholder image, and any non-null parameter selects the
 * alternative icon. Values that are not MediaContentJobVM return null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Ellemex.Recode.Helper;
using Ellemex.Recode.MediaInfo;
using Ellemex.Recode.ViewModels;
using System.Windows.Media.Imaging;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Converters
{
    class MediaSourceThumbnailConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //get the image 
            BitmapImage img = null;

            MediaContentJobVM vm = value as MediaContentJobVM;
            if (vm != null)
            {
                // Video media info carries its own thumbnail, so the cache is used only for other
                // kinds of media info.
                if (vm.MediaInfo is IVideoMediaInfo)
                {
                    img = ((IVideoMediaInfo)vm.MediaInfo).Thumbnail;
                }
                else
                {
                    img = ThumbnailCache.GetThumb(vm);
                }
                
                //if the image is null, return the place holder for audio or video
                if (img == null)
                {
                    // Media files and audio CDs get the audio placeholder. Every other source type
                    // gets the video placeholder.
                    if (vm.Job.MediaType == MediaSourceType.MediaFile || vm.Job.MediaType == MediaSourceType.AudioCD)
                    {
                        if (parameter == null)
                        {
                            // A new BitmapImage is created on each call, not shared between
                            // bindings.
                            return new BitmapImage(new Uri("pack://application:,,,/RecodeCore;component/Resources/Icons/audio_placeholder.png"));
                        }
                        else
                        {
                            return new BitmapImage(new Uri("pack://application:,,,/RecodeCore;component/Resources/Icons/Audio Quarter.ico"));
                        }
                    }
                    else
                    {
                        if (parameter == null)
                        {
                            return new BitmapImage(new Uri("pack://application:,,,/RecodeCore;component/Resources/Icons/video_placeholder.png"));
                        }
                        else
                        {
                            return new BitmapImage(new Uri("pack://application:,,,/RecodeCore;component/Resources/Icons/Icon Video 128.png"));
                        }
                    }
                }
            }

            return img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
