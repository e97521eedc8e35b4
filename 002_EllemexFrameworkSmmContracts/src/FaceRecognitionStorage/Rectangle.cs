/*
 * Holds a mutable position and size as doubles, with no validation of the values.
 */
namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage 
{
    public class Rectangle
    {
        public double Top { get; set; }
        public double Left { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
