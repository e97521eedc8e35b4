/*
 * WPF DataTemplateSelector classes that choose templates for timeline and storyboard tracks, clip
 * items and tab items by resource key. Each selector picks a key from the view model's runtime
 * type or its Type or ItemType value and resolves it from the container element with FindResource,
 * which throws when the key is not found in scope; TLTabItemTemplateSelector uses TryFindResource
 * instead. When the item or container is not of the expected type, the selectors return null.
 */
using SelleVan.Editing;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{

    /// <summary>
    /// Chooses a clip template on the timeline; the item must be a VisualItemViewModel and the
    /// container a FrameworkElement.
    /// </summary>
    public class VisualItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            VisualItemViewModel visualitem = item as VisualItemViewModel;
            FrameworkElement element = container as FrameworkElement;
            if (visualitem != null && element != null)
            {
                DataTemplate template = null;
                // Transition view models are tested by runtime type before ItemType, so they get
                // the transition template whatever their ItemType says.
                if (visualitem is TransitionItemViewModel)
                {
                    template = element.FindResource("ContentTransitionItemTemplate") as DataTemplate;
                }
                else if (visualitem.ItemType == SelleVan.Movie.Interface.ItemType.AudioItem)
                {
                    template = element.FindResource("ContentAudioItemTemplate") as DataTemplate;
                }
                else if (visualitem.ItemType == SelleVan.Movie.Interface.ItemType.VideoItem || visualitem.ItemType == SelleVan.Movie.Interface.ItemType.PVVideoItem || visualitem.ItemType == SelleVan.Movie.Interface.ItemType.ImageItem || visualitem.ItemType == SelleVan.Movie.Interface.ItemType.PVImageDirItem )
                {
                    // Video, PV video, image and PV image directory items share one video
                    // template.
                    template = element.FindResource("ContentVideoItemTemplate") as DataTemplate;
                }
                else if (visualitem.ItemType == SelleVan.Movie.Interface.ItemType.PlaceholderItem)
                {
                    template = element.FindResource("ContentPlaceHolderTemplate") as DataTemplate;
                }
                else if (visualitem.ItemType == SelleVan.Movie.Interface.ItemType.CompositeItem)
                {
                    template = element.FindResource("ContentCompositeItemTemplate") as DataTemplate;
                }
                // Item types with no branch fall through with a null template.
                return template;
            }
            return null;
        }
    }

    /// <summary>
    /// Every tab item gets the same template whatever its data; TryFindResource returns null rather
    /// than throwing when the key is missing.
    /// </summary>
    public class TLTabItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container != null)
            {
                FrameworkElement element = container as FrameworkElement;
                if (element != null)
                    return element.TryFindResource("TLTabItemDataTemplate") as DataTemplate;
            }
            return null;
        }
    }

    /// <summary>
    /// Header side of the timeline tracks, mapping the four track types to Header-prefixed keys.
    /// </summary>
    public class TimelineHeaderTracksDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TrackViewModel trackvm = item as TrackViewModel;
            FrameworkElement element = container as FrameworkElement;
            if (trackvm != null && element != null)
            {
                HierarchicalDataTemplate template = null;
                if (trackvm.Type == TrackType.Video)
                {
                    // The resource is cast to HierarchicalDataTemplate, so a key that resolves to
                    // a plain DataTemplate yields null.
                    template = element.FindResource("HeaderVideoTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Effect)
                {
                    template = element.FindResource("HeaderEffectTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Audio)
                {
                    template = element.FindResource("HeaderAudioTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Subtitle)
                {
                    template = element.FindResource("HeaderSubtitleTrackTemplate") as HierarchicalDataTemplate;
                }
                // Track types other than video, effect, audio and subtitle return null.
                return template;
            }

            return null;
        }
    }

    /// <summary>
    /// Content side of the timeline tracks; same track-type mapping as the header selector, with
    /// Content-prefixed keys and the same HierarchicalDataTemplate casts.
    /// </summary>
    public class TimelineContentTracksDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TrackViewModel trackvm = item as TrackViewModel;
            FrameworkElement element = container as FrameworkElement;
            if (trackvm != null && element != null)
            {
                HierarchicalDataTemplate template = null;
                if (trackvm.Type == TrackType.Video)
                {
                    template = element.FindResource("ContentVideoTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Audio)
                {
                    template = element.FindResource("ContentAudioTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Effect)
                {
                    template = element.FindResource("ContentEffectTrackTemplate") as HierarchicalDataTemplate;
                }
                else if (trackvm.Type == TrackType.Subtitle)
                {
                    template = element.FindResource("ContentSubtitleTrackTemplate") as HierarchicalDataTemplate;
                }
                return template;
            }

            return null;
        }
    }

    /// <summary>
    /// Show video and audio track on storyboard
    /// </summary>
    public class StoryboardHeaderTracksDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Audio tracks are matched by Type, but a video track only when the item is an
        /// EasyModeVideoTrackViewModel; effect, subtitle and any other tracks get null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TrackViewModel trackvm = item as TrackViewModel;
            FrameworkElement element = container as FrameworkElement;
            DataTemplate template = null;
            if (element != null)
            {
                if (trackvm != null && trackvm.Type == TrackType.Audio)
                {
                    template = element.FindResource("HeaderAudioTrackTemplate") as DataTemplate;
                }
                else if (item is EasyModeVideoTrackViewModel)
                {
                    template = element.FindResource("HeaderVideoTrackTemplate") as DataTemplate;
                }
            }
            return template;
        }
    }


    /// <summary>
    /// Show video and audio track on storyboard
    /// </summary>
    public class StoryboardContentTracksDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Content counterpart of the storyboard header selector, with the same audio-by-Type and
        /// video-by-runtime-type rules.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TrackViewModel trackvm = item as TrackViewModel;
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                DataTemplate template = null;
                if (trackvm != null && trackvm.Type == TrackType.Audio)
                {
                    template = element.FindResource("ContentAudioTrackTemplate") as DataTemplate;
                }
                else if (item is EasyModeVideoTrackViewModel)
                {
                    template = element.FindResource("ContentVideoTrackTemplate") as DataTemplate;
                }
                return template;
            }

            return null;
        }
    }



    public class StoryboardItemDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// On the storyboard only EasyModeVideoItemViewModel items get a template; every other item
        /// yields null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                DataTemplate template = null;
                if (item is EasyModeVideoItemViewModel)
                {
                    template = element.FindResource("ContentVideoItemTemplate") as DataTemplate;
                }
                return template;
            }

            return null;
        }
    }
}
