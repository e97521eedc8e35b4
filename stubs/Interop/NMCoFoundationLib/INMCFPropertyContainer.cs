// Stand-in for the NMCoFoundation COM property container: sets properties by name and knows its type registry.
namespace NMCoFoundationLib
{
    public interface INMCFPropertyContainer
    {
        INMCFPropertyValueTypeRegistry GetPropertyValueTypeRegistry();

        /// <summary>
        /// Sets the property; a null value removes it.
        /// </summary>
        void SetProperty(string name, INMCFPropertyValue value);
    }
}
