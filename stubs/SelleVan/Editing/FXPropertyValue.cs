// Stand-in for the editing engine's FXPropertyValue: an effect property that holds one value (bool, number, colour, choice, frame).

namespace SelleVan.Editing
{
    public abstract class FXPropertyValue : FXProperty
    {
        /// <summary>
        /// The value, boxed.
        /// </summary>
        public object Value
        {
            get { return BoxedValue; }
        }

        protected abstract object BoxedValue { get; }
    }
}
