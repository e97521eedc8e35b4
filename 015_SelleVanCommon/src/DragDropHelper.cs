/*
 * Adds drag-and-drop handling to WPF elements through attached properties. Setting DragDropHandler
 * on a FrameworkElement creates one DragDropHelper for that element and stores it in the
 * DragDropHelper attached property; later assignments only swap the handler. The helper enables
 * AllowDrop, subscribes to the element's DragEnter, DragOver, DragLeave and Drop events, forwards
 * each one to the handler and keeps the element's IsDragOver flag in step. The _isDragging flag
 * suppresses repeated enters; a DragLeave is either cancelled while the mouse is still inside the
 * element or, when IsDelayDragLeaveEnable is set, deferred through the dispatcher. Static helpers
 * read file paths from file-drop data.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Media;


namespace SelleVan.Common
{
    /// <summary>
    /// 拖曳功能委派
    /// </summary>
    public class DragDropHelper
    {
        #region Fields

        /// <summary>
        /// Assigning this on an element runs OnDragDropHandlerPropertyChanged, which creates or
        /// updates the element's helper; the default null creates nothing.
        /// </summary>
        public static readonly DependencyProperty DragDropHandlerProperty =
            DependencyProperty.RegisterAttached("DragDropHandler", typeof(IDragDropHandler), typeof(DragDropHelper),
                                                new FrameworkPropertyMetadata((IDragDropHandler)null,
                                                    new PropertyChangedCallback(OnDragDropHandlerPropertyChanged)));

        /// <summary>
        /// When true, DragEnter calls OnDragEnter only if IsDragOver is not already set, and
        /// DragLeave is posted to the dispatcher so that a later DragEnter can cancel it.
        /// </summary>
        public static readonly DependencyProperty IsDelayDragLeaveEnableProperty =
            DependencyProperty.RegisterAttached("IsDelayDragLeaveEnable", typeof(bool), typeof(DragDropHelper),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// Holds the helper made for an element, so a second handler assignment reuses it instead
        /// of subscribing the events again.
        /// </summary>
        public static readonly DependencyProperty DragDropHelperProperty =
            DependencyProperty.RegisterAttached("DragDropHelper", typeof(DragDropHelper), typeof(DragDropHelper));


        public static readonly DependencyProperty IsCancelDragLeaveEnableProperty =
            DependencyProperty.RegisterAttached("IsCancelDragLeaveEnable", typeof(bool), typeof(DragDropHelper),
                                                new UIPropertyMetadata(false));

        /// <summary>
        /// Set to true on an accepted enter and to false on leave or drop, so styles and bindings
        /// can react to it.
        /// </summary>
        public static readonly DependencyProperty IsDragOverProperty =
            DependencyProperty.RegisterAttached("IsDragOver", typeof(bool), typeof(DragDropHelper),
                                                new UIPropertyMetadata(false) { });

        /// <summary>
        /// Element whose events this helper subscribes; DragLeave also uses it for the bounds check
        /// and the hit test.
        /// </summary>
        private FrameworkElement _target;
        private IDragDropHandler handler;
        /// <summary>
        /// True from an accepted DragEnter until the next DragLeave or Drop, and repeated DragEnter
        /// calls are ignored while it is true.
        /// </summary>
        private bool _isDragging;

        #endregion


        #region Method

        public static IDragDropHandler GetDragDropHandler(DependencyObject d)
        {
            return (IDragDropHandler)d.GetValue(DragDropHandlerProperty);
        }

        public static void SetDragDropHandler(DependencyObject d, IDragDropHandler value)
        {
            d.SetValue(DragDropHandlerProperty, value);
        }

        /// <summary>
        /// Ignores targets that are not FrameworkElements and ignores a null handler, so clearing
        /// the property leaves the existing helper and handler as they were. The first non-null
        /// assignment builds the helper, whose constructor subscribes the events.
        /// </summary>
        public static void OnDragDropHandlerPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement targetElement = target as FrameworkElement;
            if (targetElement != null)
            {
                DragDropHelper helper = (DragDropHelper)targetElement.GetValue(DragDropHelperProperty);
                if( helper == null )
                {
                    IDragDropHandler handler = (IDragDropHandler)targetElement.GetValue(DragDropHandlerProperty);
                    if( handler != null )
                    {
                        helper = new DragDropHelper(targetElement, handler);
                        targetElement.SetValue(DragDropHelperProperty, helper);
                    }
                }
                else
                {
                    IDragDropHandler handler = (IDragDropHandler)targetElement.GetValue(DragDropHandlerProperty);
                    if( handler != null )
                    {
                        helper.UpdateHandler( handler );
                    }
                }
            }
        }

        public static bool GetIsDelayDragLeaveEnable(DependencyObject d)
        {
            return (bool)d.GetValue(IsDelayDragLeaveEnableProperty);
        }

        public static void SetIsDelayDragLeaveEnable(DependencyObject d, bool value)
        {
            d.SetValue(IsDelayDragLeaveEnableProperty, value);
        }
        public static DragDropHelper GetDragDropHelper(DependencyObject d)
        {
            return (DragDropHelper)d.GetValue(DragDropHelperProperty);
        }

        public static void SetDragDropHelper(DependencyObject d, DragDropHelper value)
        {
            d.SetValue(DragDropHelperProperty, value);
        }

        /// <summary>
        /// Only tests for the FileDrop format, so any source that supplies file paths passes.
        /// </summary>
        public static bool IsFromWindowsExplorer(DragEventArgs e)
        {
            if (e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With searchTopDirectory false it returns the raw FileDrop array, or null. With true it
        /// keeps existing files and expands each existing directory into its direct files, not
        /// subfolders: dropping a.txt and folder D holding b.txt and subfolder E gives a.txt and
        /// D\b.txt. Paths that are neither a file nor a directory are left out.
        /// </summary>
        public static string[] GetDragFiles(DragEventArgs e, bool searchTopDirectory)
        {
            if (e == null || e.Data == null)
            {
                return null;
            }
            string[] obj = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (!searchTopDirectory || obj == null)
            {
                return obj;
            }
            List<string> files = new List<string>();
            foreach (string s in obj)
            {
                if (File.Exists(s))
                {
                    files.Add(s);
                }
                else if (Directory.Exists(s))
                {
                    // A directory that cannot be listed is skipped, and the other paths are still
                    // returned.
                    try
                    {
                        files.AddRange(Directory.GetFiles(s));
                    }
                    catch
                    {
                        // 第一层目录不显示错误对话框 - 需要在Shell中作这个处理
                    }
                }
            }
            return files.ToArray();
        }

        public static bool GetIsCancelDragLeaveEnable(DependencyObject d)
        {
            return (bool)d.GetValue(IsCancelDragLeaveEnableProperty);
        }

        public static void SetIsCancelDragLeaveEnable(DependencyObject d, bool value)
        {
            d.SetValue(IsCancelDragLeaveEnableProperty, value);
        }

        public static bool GetIsDragOver(DependencyObject item)
        {
            return (bool)item.GetValue(IsDragOverProperty);
        }

        public static void SetIsDragOver(DependencyObject item, bool value)
        {
            item.SetValue(IsDragOverProperty, value);
        }
        #endregion


        #region ctor

        /// <summary>
        /// Reached only from OnDragDropHandlerPropertyChanged, once per element. Focusable is set
        /// along with AllowDrop.
        /// </summary>
        private DragDropHelper( FrameworkElement target, IDragDropHandler handler)
        {
            this.handler = handler;
            this._target = target;

            target.AllowDrop = true;
            target.Focusable = true;
            target.DragEnter += DragDropControl_DragEnter;
            target.DragOver += DragDropControl_DragOver;
            target.DragLeave += DragDropControl_DragLeave;
            target.Drop += DragDropControl_Drop;
        }

        #endregion


        #region event handle

        void DragDropControl_DragEnter(object sender, DragEventArgs e)
        {
            if (_isDragging)
            {
                return;
            }
            // Set before the delay check, so that a deferred DragLeave callback, which tests this
            // flag, does nothing if the pointer re-enters before it runs.
            _isDragging = true;
            // In delay mode IsDragOver can still be true from a leave whose callback was
            // cancelled, so OnDragEnter is skipped then to avoid a second enter for the same drag.
            if (GetIsDelayDragLeaveEnable((DependencyObject)sender))
            {
                if( !GetIsDragOver((DependencyObject)sender) )
                {
                    SetIsDragOver((DependencyObject)sender, true);
                    if (sender is FrameworkElement)
                    {
                        handler.OnDragEnter(sender, e);
                    }
                }
            }
            else
            {
                SetIsDragOver((DependencyObject)sender, true);
                if (sender is FrameworkElement)
                {
                    handler.OnDragEnter(sender, e);
                }
            }
           
        }

        /// <summary>
        /// Forwarded on every DragOver with no state change, so the handler can set e.Effects.
        /// </summary>
        void DragDropControl_DragOver(object sender, DragEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                handler.OnDragOver(sender, e);
            }
        }

        void DragDropControl_DragLeave(object sender, DragEventArgs e)
        {

            // A leave with the left button held counts as false when the pointer is more than one
            // pixel inside the size minus margins. For example, RenderSize 200x100 with margin 10
            // on each side means 1<X<179 and 1<Y<79. In that case OnCancelDragLeave runs and no
            // state changes.
            if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) != 0)
            {
                Size ActualSize = _target.RenderSize;
                Thickness thickness = _target.Margin;
                Point pt = MouseUtilities.GetMousePosition(_target);
                if (pt.Y > 1 && pt.Y < ActualSize.Height - (thickness.Top + thickness.Bottom) - 1 && pt.X > 1 && pt.X < ActualSize.Width - (thickness.Left + thickness.Right) - 1)
                {
                    // The hit must be the target itself; a hit on a child element does not cancel
                    // the leave.
                    HitTestResult result = VisualTreeHelper.HitTest(_target, pt);
                    if (result != null && result.VisualHit == _target)
                    {
                        handler.OnCancelDragLeave(e);
                        return;
                    }

                }
            }
            // Cleared before the deferred callback, so a DragEnter handled before that callback
            // sets it again and the leave is dropped.
            _isDragging = false;

            if( GetIsDelayDragLeaveEnable((DependencyObject)sender) )
            {
                // The lambda runs later, so it reads _isDragging at that moment and not at the
                // time of this leave.
                _target.Dispatcher.BeginInvoke(new Action(() => 
                {
                    if (!_isDragging)
                    {
                        SetIsDragOver((DependencyObject)sender, false);
                        if (sender is FrameworkElement)
                        {
                            handler.OnDragLeave(sender, e);
                        }
                    }
                }));
            }
            else
            {
                SetIsDragOver((DependencyObject)sender, false);
                if (sender is FrameworkElement)
                {
                    handler.OnDragLeave(sender, e);
                }
            }

        }

        /// <summary>
        /// Drop ends the drag at once, with no delay, even in delay mode.
        /// </summary>
        void DragDropControl_Drop(object sender, DragEventArgs e)
        {
            _isDragging = false;
            SetIsDragOver((DependencyObject)sender, false);
            if (sender is FrameworkElement)
            {
                handler.OnDrop(sender, e);
            }
        }

        /// <summary>
        /// Changes only where forwarded calls go; the event subscriptions made in the constructor
        /// stay in place.
        /// </summary>
        private void UpdateHandler(IDragDropHandler handler)
        {
            this.handler = handler;
        }
        #endregion
    }
}
