using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// A converter that is also told the key the value was read under.
    /// </summary>
    public interface IMetadataValueConverterWithKey : IMetadataValueConverter
    {
        object Convert(object value, IPropertyKey key);
    }
}
