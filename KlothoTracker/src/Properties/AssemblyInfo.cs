using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The GUID names the single-instance mutex in Program.Main.
[assembly: Guid("becc5f72-fd80-41a6-ba1a-303d9fec3729")]

[assembly: InternalsVisibleTo("KlothoTracker.Tests")]
