/*
 * Wires drag/drop handlers to WPF items controls through attached properties, and exposes static
 * begin, end and cancel events that any code can raise for a control. Setting the Handler attached
 * property on an ItemsControl triggers VisualizerChanged. That callback detaches the previous
 * handler, attaches the new one and records the pair in a static dictionary shared by all
 * controls. TargetScrollViewer only stores a ScrollViewer reference and has no change logic. The
 * three events are static, so every subscriber receives notifications fired for any control and
 * has to check the sender to tell them apart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Ellemex.Recode.Dialogs;
using Ellemex.Recode.Resources;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.ViewModels.ImportRedesign;

namespace Ellemex.Recode.Helper.DragDrop
{
    /// <summary>
    /// Attached properties and events that connect items controls with drag/drop handlers.
    /// </summary>
    public sealed class DragDropHelper
    {
        #region Bindable Properties
        /// <summary>
        /// A reference to the scroll host for the items source control     
        /// </summary>
        public static readonly DependencyProperty TargetScrollViewerProperty =
                DependencyProperty.RegisterAttached("TargetScrollViewer", typeof(ScrollViewer), typeof(DragDropHelper),
            new UIPropertyMetadata(null));
        public static ScrollViewer GetTargetScrollViewer(DependencyObject obj)
        {
            return (ScrollViewer)obj.GetValue(TargetScrollViewerProperty);
        }
        public static void SetTargetScrollViewer(DependencyObject obj, ScrollViewer value)
        {
            obj.SetValue(TargetScrollViewerProperty, value);
        }

        /// <summary>
        /// An attached property to represent the drag/drop handler for this items source
        /// </summary>
        public static readonly DependencyProperty HandlerProperty =
                DependencyProperty.RegisterAttached("Handler", typeof(IDragDropHandler), typeof(DragDropHelper),
            new UIPropertyMetadata(null, VisualizerChanged));
        public static IDragDropHandler GetHandler(DependencyObject obj)
        {
            return (IDragDropHandler)obj.GetValue(HandlerProperty);
        }
        public static void SetHandler(DependencyObject obj, IDragDropHandler value)
        {
            obj.SetValue(HandlerProperty, value);
        }

        /// <summary>
        /// Listens for a change in the HandlerProperty attached property.
        /// </summary>
        /// <param name="obj">The source.</param>
        /// <param name="e">The instance containing the event data.</param>
        private static void VisualizerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Objects that are not an ItemsControl are ignored: the property value is stored on
            // them, but no handler is attached or recorded.
            ItemsControl source = obj as ItemsControl;
            // The old handler is detached and removed before a new one, if any, is attached.
            if (source != null)
            {
                IDragDropHandler handler = e.NewValue as IDragDropHandler;
                IDragDropHandler oldHandler = e.OldValue as IDragDropHandler;
                if (oldHandler != null)
                {
                    oldHandler.Detach();
                    _handlers.Remove(source);
                }
                if (handler != null)
                {
                    handler.Attach(source);
                    // The indexer adds or overwrites this control's entry. The dictionary keeps a
                    // strong reference to each control until its Handler is set to null.
                    _handlers[source] = handler;
                }
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Static map from each control to its current handler, with at most one handler per
        /// control; only VisualizerChanged fills and empties it.
        /// </summary>
        private static Dictionary<ItemsControl, IDragDropHandler> _handlers = new Dictionary<ItemsControl, IDragDropHandler>();
        #endregion

        #region Remote Invocation
        #region BeginDragDrop Remote Method
        /// <summary>
        /// Initialised with an empty delegate, so raising it needs no null check even when nothing
        /// is subscribed.
        /// </summary>
        public static event EventHandler BeginDragDrop = delegate { };

        /// <summary>
        /// Raises BeginDragDrop with the given control as sender.
        /// </summary>
        public static void FireBeginDragDropEvent(ItemsControl control)
        {
            BeginDragDrop(control, EventArgs.Empty);
        }
        #endregion

        #region EndDragDrop Remote Method
        public sealed class DropFinishedEventArgs : EventArgs
        {
            /// <summary>
            /// The dropped item, as supplied by whoever calls FireEndDragDropEvent.
            /// </summary>
            public object DraggedItem { get; set; }
        }
        public delegate void DropFinishedEventHandler(object sender, DropFinishedEventArgs e);
        public static event DropFinishedEventHandler EndDragDrop = delegate { };
        /// <summary>
        /// Passes the caller's args through unchanged, so DraggedItem is whatever the caller set,
        /// possibly null.
        /// </summary>
        public static void FireEndDragDropEvent(ItemsControl control, DropFinishedEventArgs args)
        {
            EndDragDrop(control, args);
        }
        #endregion

        #region CancelDragDrop Remote Method
        /// <summary>
        /// Uses the same empty-delegate initialisation as BeginDragDrop.
        /// </summary>
        public static event EventHandler CancelDragDrop = delegate { };

        public static void FireCancelDragDropEvent(ItemsControl control)
        {
            CancelDragDrop(control, EventArgs.Empty);
        }
        #endregion
        #endregion
    }
}
