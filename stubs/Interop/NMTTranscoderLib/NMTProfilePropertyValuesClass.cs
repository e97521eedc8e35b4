// Stand-in for the NMTTranscoder COM allowed values of a profile property: the engine here sets no bounds, so any value is allowed.
namespace NMTTranscoderLib
{
    public class NMTProfilePropertyValuesClass : INMProfilePropertyValues
    {
        public string RestrictionType
        {
            get { return "RestrictionType.Infinite"; }
        }

        public INMProfilePropertyValueList ValueList
        {
            get { return null; }
        }

        public object Min
        {
            get { return null; }
        }

        public object Max
        {
            get { return null; }
        }

        public object Alignment
        {
            get { return null; }
        }
    }
}
