/*
 * View-model for a marker placed on a clip, whose position is an offset from the clip start. It
 * forwards the Marker model's property changes and takes its brush from the marker type. When its
 * view loads, it binds the Delete command and click-to-focus, so a focused marker can be removed
 * through its parent clip view-model. As a magnetic object it offers the clip start plus its
 * offset as a snap time, and draws an arrow adorner over the clip view when snapped to.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;

using SelleVan.Editing;
using SelleVan.Common;
using System.Windows.Controls;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    public sealed class ClipMarkerViewModel : TreeViewItemViewModel, IMagneticObject<long>
    {
        private Marker _model;
        private Adorner _magnetAdorner = null;

        public ClipMarkerViewModel(VisualItemViewModel parent, Marker model)
            : base(parent)
        {
            _model = model;
            _model.PropertyChanged += new PropertyChangedEventHandler(Model_PropertyChanged);
        }

        public Brush MarkerBrush
        {
            get
            {
                return ClipMarkerHelper.ConvertMarkerTypeToBrush(_model.MarkerType);
            }
        }

        public long Position
        {
            get
            {
                return _model.Position;
            }
        }

        public bool IsValid
        {
            get
            {
                return _model.IsEnabled;
            }
        }

        internal Marker Model
        {
            get{ return _model;}
        }

        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand UnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnloaded);
            }
        }

        public ICommand IRemoveMeCommand
        {
            get
            {
                return new DelegateCommand<object>(this.RemoveMe);
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e.PropertyName); 
        }

        private void OnLoaded(object sender)
        {
            FrameworkElement elem = sender as FrameworkElement;

            // The Delete binding and mouse handler are attached to each loaded element. OnUnloaded
            // clears every command binding on that element, which removes this one along with any
            // others.
            elem.CommandBindings.Add(new CommandBinding(System.Windows.Input.ApplicationCommands.Delete,
                delegate(object sd, ExecutedRoutedEventArgs e)
                {
                    this.RemoveMe(null);
                    e.Handled = true;
                }));

            elem.MouseLeftButtonDown += new MouseButtonEventHandler(control_MouseLeftButtonDown);
        }

        void control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the press keeps it from reaching parent elements. Focusing the element is
            // what lets the Delete key route to the binding.
            e.Handled = true;
            (sender as FrameworkElement).Focus();
        }

        private void OnUnloaded(object sender)
        {
            FrameworkElement elem = sender as FrameworkElement;
            elem.CommandBindings.Clear();
            elem.MouseLeftButtonDown -= new MouseButtonEventHandler(control_MouseLeftButtonDown);
        }

        private void RemoveMe(object param)
        {
            // Removal goes through the parent clip view-model and is keyed by the model, not by
            // this view-model.
            VisualItemViewModel visualItem = this.FindParent<VisualItemViewModel>();
            visualItem.RemoveClipMarker(_model);
        }

        public List<long> GetMagnetPosList()
        {
            List<long> result = new List<long>();
            var itemVM = this.FindParent<VisualItemViewModel>();

            // Snap times are absolute: a clip starting at 5000 with a marker at 1200 offers 6200.
            // A disabled marker, or one without a parent clip, offers nothing.
            if (itemVM != null && this.IsValid)
            {
                result.Add(itemVM.StartTime + this.Position);
            }

            return result;
        }

        public void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            if (magnetedPos == -1)
            {
                return;
            }

            VisualItemViewModel itemVM = this.FindParent<VisualItemViewModel>();
            if (itemVM != null && itemVM.View != null)
            {
                // The arrow is drawn only when the snapped time equals this marker's absolute
                // time. It is placed by scaling the offset to the clip's rendered width: a marker
                // at 1200 in a 4000-long clip shown 400 wide goes at x 120.
                if (magnetedPos == itemVM.StartTime + this.Position)
                {
                    AdornerLayer uiAdornerLayer = AdornerLayer.GetAdornerLayer(itemVM.View);
                    if (uiAdornerLayer != null)
                    {
                        if (this._magnetAdorner != null)
                        {
                            uiAdornerLayer.Remove(_magnetAdorner);
                            this._magnetAdorner = null;
                        }
                        this._magnetAdorner = new MagnetUpArrowAdorner(itemVM.View, 
                            itemVM.View.ActualWidth * ((double)this.Position / (double)itemVM.Duration), 10);
                        uiAdornerLayer.Add(_magnetAdorner);
                        this.IsShowMagnetIndicator = true;
                    }
                }
            }
        }

        public void HideMagnetIndicator(TimelineMagnetAction action)
        {
            // Removes only the adorner this marker added, and only while the parent clip still has
            // a view.
            VisualItemViewModel itemVM = this.FindParent<VisualItemViewModel>();
            if (itemVM != null && itemVM.View != null)
            {
                AdornerLayer uiAdornerLayer = AdornerLayer.GetAdornerLayer(itemVM.View);
                if (uiAdornerLayer != null)
                {
                    if (this._magnetAdorner != null)
                    {
                        uiAdornerLayer.Remove(_magnetAdorner);
                        this._magnetAdorner = null;
                    }
                }
            }
        }

        public bool IsShowMagnetIndicator
        {
            get;
            set;
        }
    }
}
