namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Converts a metadata value before it is assigned to a data receiver's property.
    /// Implementations need a public parameterless constructor.
    /// </summary>
    public interface IMetadataValueConverter
    {
        object Convert(object value);
    }
}
