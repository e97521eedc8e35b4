/*
 * Declares a field attribute, at most one per field, that pairs an enum member with a legacy
 * string ID and an extraction level defaulting to Fast; ExtendedPropertyKey uses it.
 */
namespace Ellemex.Framework.SmmContracts
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = false)]
    public sealed class MetadataIdMappingAttribute : System.Attribute
    {
        public MetadataIdMappingAttribute(string legacyId, ExtractionLevel extractionLevel = ExtractionLevel.Fast)
        {
            LegacyId = legacyId;
            ExtractionLevel = extractionLevel;
        }

        public string LegacyId { get; private set; }
        public ExtractionLevel ExtractionLevel { get; private set; }
    }
}
