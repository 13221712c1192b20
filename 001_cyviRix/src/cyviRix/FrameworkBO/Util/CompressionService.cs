/*
 * Packs the given in-memory files into one zip archive and returns its bytes.
 */
namespace cyviRix.FrameworkBO.Util
{
	using cyviRix.FrameworkBO.Interfaces;
	using System.IO;
	using System.IO.Compression;
	using System.Collections.Generic;


    public class CompressionService : ICompressionService
    {
		public byte[] CompressFiles( IEnumerable<CompressionFile> files )
		{
			using (var memoryStream = new MemoryStream()){			
				// leaveOpen lets disposing the archive finish writing into memoryStream while
				// keeping it open for ToArray.
				using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))	{
					foreach (var file in files){							
						// A null file name becomes an empty entry name.
						var zipEntry = zipArchive.CreateEntry(file.FileName ?? "");  
						using (var zipEntryStream = zipEntry.Open())   {
							zipEntryStream.Write(file.Data, 0, file.Data.Length);
						}
					}
				}
				return memoryStream.ToArray();
			}
		}
    }
}
