// Stand-in for the NMTTranscoder COM item configurator: an item of an opened source (title, stream) with its children, options and meta information.
namespace NMTTranscoderLib
{
    using System.Collections.Generic;
    using NMCoFoundationLib;

    public class NMTItemConfiguratorClass : INMTranscoderItemConfigurator
    {
        private readonly List<KeyValuePair<string, NMTItemConfiguratorClass>> _children = new List<KeyValuePair<string, NMTItemConfiguratorClass>>();
        private readonly NMTOptionsClass _options = new NMTOptionsClass();
        private readonly NMCFStringVariantDictionaryClass _metaInformation;

        /// <summary>
        /// An item with the meta information given (none when null).
        /// </summary>
        public NMTItemConfiguratorClass(NMCFStringVariantDictionaryClass metaInformation)
        {
            _metaInformation = metaInformation;
            _options.OfferSettable(OutputFileNameOption);
        }

        /// <summary>The option naming the file the item is written to.</summary>
        public const string OutputFileNameOption = "NMT.Option.OutputFileName";

        public NMTItemConfiguratorClass AddChild(string itemId, NMCFStringVariantDictionaryClass metaInformation)
        {
            var child = new NMTItemConfiguratorClass(metaInformation);
            _children.Add(new KeyValuePair<string, NMTItemConfiguratorClass>(itemId, child));
            return child;
        }

        public int GetChildItemCount()
        {
            return _children.Count;
        }

        public string GetChildItemId(int index)
        {
            return _children[index].Key;
        }

        public INMTranscoderItemConfigurator GetChildItemConfigurator(string itemId)
        {
            return _children.Find(child => child.Key == itemId).Value;
        }

        public INMTranscoderOptions GetItemOptions()
        {
            return _options;
        }

        public INMCFConstStringVariantDictionary GetItemMetaInformation()
        {
            return _metaInformation;
        }
    }
}
