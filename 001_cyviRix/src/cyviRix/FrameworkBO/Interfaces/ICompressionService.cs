/*
 * Declares packing a set of CompressionFile items into one byte array.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICompressionService
    {
        byte[] CompressFiles(IEnumerable<CompressionFile> files);
    }
}
