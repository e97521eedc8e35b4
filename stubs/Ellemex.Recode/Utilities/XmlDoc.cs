// Stand-in for the engine's XML document helper: loads or wraps an XML document, finds elements by path and saves it.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Ellemex.Recode.Utilities
{
    public class XmlDoc
    {
        /// <summary>Wraps the element as the document's root.</summary>
        public XmlDoc(XElement root)
        {
            Xml = root;
            IsLoaded = root != null;
        }

        /// <summary>Loads the file; IsLoaded is false when it can't be read.</summary>
        public XmlDoc(string filePath)
        {
            try
            {
                Xml = XDocument.Load(filePath).Root;
                IsLoaded = Xml != null;
            }
            catch (IOException)
            {
                IsLoaded = false;
            }
            catch (XmlException)
            {
                IsLoaded = false;
            }
            catch (UnauthorizedAccessException)
            {
                IsLoaded = false;
            }
        }

        /// <summary>The root element.</summary>
        public XElement Xml { get; private set; }

        public bool IsLoaded { get; private set; }

        /// <summary>The first element at the slash-separated path below the root, or null.</summary>
        public XElement GetElement(string path)
        {
            XElement current = Xml;
            foreach (string name in path.Split('/'))
            {
                if (current == null)
                {
                    return null;
                }
                current = current.Element(name);
            }
            return current;
        }

        /// <summary>Saves the document; with indent false it is written without formatting.</summary>
        public void Save(string filePath, bool indent)
        {
            new XDocument(Xml).Save(filePath, indent ? SaveOptions.None : SaveOptions.DisableFormatting);
        }
    }
}
