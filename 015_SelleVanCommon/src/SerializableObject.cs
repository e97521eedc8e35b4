/*
 * Base for XML-serialized objects: Id is written as the ObjectID attribute and Version as an
 * attribute, while the subclass-defined DefinitionVersion is never serialized.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using SelleVan.Common;

namespace SelleVan.Common
{
    public abstract class SerializableObject
    {
        [XmlAttribute(AttributeName = "ObjectID")]
        public int Id { get; set; }

        [XmlAttribute]
        public int Version { get; set; }

        [XmlIgnore]
        public abstract int DefinitionVersion { get; }
    }

}
