/*
 * Names field order of video; zero is Unknown.
 */
using System.Text;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public enum VideoSignalType
    {
        Unknown = 0,
        Progressive,
        Passthrough,
        BottomFieldFirst,
        TopFieldFirst,
        /// <summary>
        /// Equals TopFieldFirst, value 4.
        /// </summary>
        Interlaced = TopFieldFirst,
    }
}
