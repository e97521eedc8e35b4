using System.Runtime.CompilerServices;

// The tests call the bridge's internal conversions (InteropHelper) directly.
[assembly: InternalsVisibleTo("MediaSuite.Tests")]
