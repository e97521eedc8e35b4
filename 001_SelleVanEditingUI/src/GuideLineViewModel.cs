/*
 * Tree view model wrapping one GuideLine for the preview. It relays the model's property change
 * names, records position edits as undo units and handles thumb drags. A view passes its Thumb
 * through LoadedCommand and UnLoadedCommand, which attach and detach the drag handlers. During a
 * drag, each move updates the guide line UI through the parent PreviewViewModel's EventHelper, and
 * the drop performs a final UI update followed by the move itself.
 */
namespace SelleVan.EditingUI
{
    using System;
    using System.ComponentModel;
    using SelleVan.Utilities;
    using System.Windows.Input;
    using SelleVan.Common;
    using SelleVan.Editing;
    using System.Windows.Controls.Primitives;
    using System.Windows;

    public class GuideLineViewModel : TreeViewItemViewModel
    {
        private GuideLine _model;

        public GuideLineViewModel(GuideLine model, PreviewViewModel parentViewModel)
            : base(parentViewModel)
        {
            _model = model;
            // This subscription lets the view see model changes; Dispose removes it so the model
            // no longer holds this view model.
            _model.PropertyChanged += new PropertyChangedEventHandler(this._model_PropertyChanged);
        }

        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are relayed unchanged, so a change to the model's Position raises Position
            // here.
            this.OnPropertyChanged(e.PropertyName);
        }

        public GuideLineType Type
        {
            get
            {
                return _model.Type;
            }
        }
        
        public double Position
        {
            get
            {
                return _model.Position;
            }
            set
            {
                // An unchanged value opens no undo unit, so repeated sets of the same value add
                // nothing to the history.
                if (_model.Position != value)
                {
                    _model.UndoHistory.Start("UndoUnit_GuideLinePosition");
                    _model.Position = value;
                    _model.UndoHistory.Commit();
                }
            }
        }

        protected override void Dispose(bool disposing) 
        {
            if (disposing)
            {
                // A new delegate with the same target and method removes the handler added in the
                // constructor, because delegate removal compares by equality.
                _model.PropertyChanged -= new PropertyChangedEventHandler(this._model_PropertyChanged);
            }
            base.Dispose(disposing);
        }

        private void OnLoaded(object sender)
        {
            Thumb slider = sender as Thumb;
            if (slider != null)
            {
                slider.DragDelta += new DragDeltaEventHandler(dragThumb_DragDelta);
                slider.DragCompleted += new DragCompletedEventHandler(dragThumb_DragCompleted);
            }
        }

        private void OnUnLoaded(object sender)
        {
            Thumb slider = sender as Thumb;
            if (slider != null)
            {
                slider.DragDelta -= new DragDeltaEventHandler(dragThumb_DragDelta);
                slider.DragCompleted -= new DragCompletedEventHandler(dragThumb_DragCompleted);
            }
        }

        /// <summary>
        /// Positions are taken relative to GuideLineGrid; a horizontal line uses Y and a vertical
        /// line uses X for its UI update, while both coordinates go to the move call.
        /// </summary>
        private void dragThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            PreviewViewModel preview = this.FindParent<PreviewViewModel>();
            double posX = 0;
            double posY = 0;
            posX = Mouse.GetPosition(preview.EventHelper.GuideLineGrid).X;
            posY = Mouse.GetPosition(preview.EventHelper.GuideLineGrid).Y;
            if (Type == GuideLineType.HorGuideLine)
            {
                // The final UI update passes false before the move, whereas DragDelta passes true
                // on every step.
                preview.EventHelper.UpdateHorGuideLineUI(posY, false);
                preview.EventHelper.MoveHorGuideLine(this, posX, posY);
            }
            else
            {
                preview.EventHelper.UpdateVerGuideLineUI(posX, false);
                preview.EventHelper.MoveVerGuideLine(this, posX, posY);
            }
        }

        private void dragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            PreviewViewModel preview = this.FindParent<PreviewViewModel>();

            if (Type == GuideLineType.HorGuideLine)
            {
                // The mouse position in the grid is read instead of the drag delta, so the line
                // follows the pointer itself.
                preview.EventHelper.UpdateHorGuideLineUI(Mouse.GetPosition(preview.EventHelper.GuideLineGrid).Y, true);
            }
            else
            {
                preview.EventHelper.UpdateVerGuideLineUI(Mouse.GetPosition(preview.EventHelper.GuideLineGrid).X, true);
            }
        }

        /// <summary>
        /// Removal is handed to the parent preview together with the wrapped model.
        /// </summary>
        internal void RemoveSelf()
        {
            PreviewViewModel preview = this.FindParent<PreviewViewModel>();

            preview.RemoveGuideLine(_model);
        }
        

        #region properties

        /// <summary>
        /// Each get builds a new command bound to OnLoaded; the command parameter should be the
        /// Thumb, and any other value is ignored.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnLoaded);
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnLoaded);
            }
        }
        #endregion
    }
}
