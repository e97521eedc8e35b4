namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// An interface for binary data handling in GMDS. It is typically passed in IGmds::GetMetadata and IGmds::StoreMetadata.
    /// </summary>
    public interface IBinaryDataHandler
    {
        /// <summary>
        /// Serialize the binary data into a property of a string. That string can then be put into the store. The binary data
        /// will be written to a file. The path of the file is derived from sourceId + suffix.
        /// </summary>
        /// <param name="data">The data containing the binary byte[] array.</param>
        /// <param name="key">The key of the property in "data" that contains the binary byte[] array. The key instance must also
        /// be accepted by IsPropertyPath().</param>
        /// <param name="suffix">The suffix that will be appended to the sourceId used in GMDS::GetMetadata() and GMDS::StoreMetaData()
        /// to make up the path of the serialized binary data in "data".</param>
        /// <returns>Returns new binary data that can be stored in the media store.</returns>
        byte[] SerializeBytesInProperty(byte[] data, IPropertyKey key, string suffix);

        /// <summary>
        /// Deserialize the location of the binary data and return the real inline binary data as byte[].
        /// </summary>
        /// <param name="data">The data containing the binary byte[] array.</param>
        /// <param name="key">The key of the property in "data" that contains the binary byte[] array. The key instance must also
        /// be accepted by IsPropertyPath().</param>
        /// <returns>The deserialized binary byte array.</returns>
        byte[] DeserializeBytesInProperty(byte[] data, IPropertyKey key);

        /// <summary>
        /// Check if the given key instance is the one that the binary data handler can handle.
        /// It is safe to compare the key instances which were originally passed to either GetMetadata or
        /// StoreMetadata, wi the key instances that were passed in the lastChangeProperties and throughout the
        /// rest of pipeline.
        /// </summary>
        /// <param name="key">Name of the property.</param>
        /// <returns>true if the given key instance will be handled by the binary data handler.</returns>
        bool IsPropertyPath(IPropertyKey key);
    }
}
