// Stand-in for the NMCoFoundation COM property value: one typed value of a property container.
namespace NMCoFoundationLib
{
    public interface INMCFPropertyValue
    {
        void SetValue(object value);
    }
}
