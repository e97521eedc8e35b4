using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// The native core's movie options of the editing title. MovieName must stay the first field:
/// InteropHelper reads a short name from the struct's own address.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[NativeCppClass]
public struct EditingOptions
{
    public std.StdString MovieName;
    public int MovieType;
    public int Resolution;
    public int FrameRate;
    public int VideoMode;
    public int AspectRatio;
    public int SampleRate;
    public int AudioFormat;
}
