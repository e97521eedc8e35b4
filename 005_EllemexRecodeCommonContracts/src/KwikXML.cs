/*
 * XML element and attribute names for a list of files to recode, each file given by its path.
 */
using System;

namespace Ellemex.Recode.CommonContracts
{
    public static class KwikXML
    {
        public static readonly String RecodeFilesTag = "RecodeFiles";
        public static readonly String FilesTag = "Files";
        public static readonly String FileTag = "File";
        public static readonly String PathAttribute = "Path";
    }
}
