using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Marks a property (or a public method taking key and value) of a data receiver that gets the
    /// metadata of the given keys. For a property, the first key with a value wins.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class BasicMetadataIdentifierAttribute : Attribute
    {
        private readonly IPropertyKey[] keys;

        public BasicMetadataIdentifierAttribute(params PredefinedPropertyKey[] keys)
        {
            this.keys = (keys ?? new PredefinedPropertyKey[0]).Select(PropertyKeyFactory.Create).ToArray();
            Source = MetadataSource.General;
        }

        public IEnumerable<IPropertyKey> Keys
        {
            get { return keys; }
        }

        /// <summary>
        /// General (default) or Stream metadata.
        /// </summary>
        public MetadataSource Source { get; set; }

        /// <summary>
        /// An <see cref="IMetadataValueConverter"/> type for the values of every key.
        /// </summary>
        public Type ConverterType { get; set; }

        /// <summary>
        /// One <see cref="IMetadataValueConverter"/> type (or null) per key, in the order of the keys.
        /// </summary>
        public Type[] ConverterTypes { get; set; }
    }
}
