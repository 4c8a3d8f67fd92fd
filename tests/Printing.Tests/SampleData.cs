using System;
using System.IO;

namespace Printing.Tests
{
    /// <summary>Where the tests find the sample return (stubs/SampleReturn of the source tree).</summary>
    internal static class SampleData
    {
        public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "SampleReturn");
    }
}
