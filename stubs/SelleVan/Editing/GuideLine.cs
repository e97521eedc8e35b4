// Stand-in for the editing engine's GuideLine: a horizontal or vertical guide line over the preview at a position (0..1 of the frame).

namespace SelleVan.Editing
{
    public class GuideLine : SelleVan.Common.DataModel
    {
        private double _position;

        public GuideLine(GuideLineType type, double position)
        {
            Type = type;
            _position = position;
        }

        public GuideLineType Type { get; private set; }

        public double Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    NotifyPropertyChanged("Position");
                }
            }
        }

        public SelleVan.Utilities.UndoRedo.History UndoHistory { get; set; }
    }
}
