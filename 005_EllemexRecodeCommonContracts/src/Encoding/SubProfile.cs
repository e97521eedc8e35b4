/*
 * Names device targets; zero is Unknown, the default value.
 */
using System.Text;

namespace Ellemex.Recode.CommonContracts.Encoding
{
    public enum SubProfile
    {
        Unknown = 0,
        AppleIPOD25,
        AppleIPOD40,
        SonyPS3,
        SonyPSP
    }
}
