// Stand-in for SevenZipSharp (namespace SevenZip), a wrapper of the native 7-Zip library, which can't be had here.
// The extractor reads 7z, zip, tar and gzip archives through SharpCompress (managed); the compressor writes a
// zip archive (deflate) under the name it is given, split into volumes (.001, .002, ...) past VolumeSize.
using System;
using System.IO;
using System.Linq;
using SharpCompress.Archives;
using SharpCompress.Common;
using SharpCompress.Writers;

namespace SevenZip
{
    public enum OutArchiveFormat { SevenZip, Zip, GZip, BZip2, Tar, XZ }
    public enum CompressionMode { Create, Append }

    public class SevenZipExtractor : IDisposable
    {
        private readonly IArchive archive;

        public SevenZipExtractor(Stream archiveStream)
        {
            try
            {
                archive = ArchiveFactory.Open(archiveStream);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("The stream is invalid or no corresponding signature was found.", ex);
            }
        }

        public void ExtractFile(int index, Stream stream)
        {
            using (Stream entry = archive.Entries.Where(e => !e.IsDirectory).ElementAt(index).OpenEntryStream())
                entry.CopyTo(stream);
        }

        public void Dispose() { archive.Dispose(); }
    }

    public class SevenZipCompressor
    {
        public OutArchiveFormat ArchiveFormat { get; set; }
        public CompressionMode CompressionMode { get; set; }
        public string TempFolderPath { get; set; }
        public int VolumeSize { get; set; }
        public string DefaultItemName { get; set; }

        /// <summary>Packs every file under the directory (paths kept relative to it) into archiveName.</summary>
        public void CompressDirectory(string directory, string archiveName)
        {
            string full = Path.GetFullPath(archiveName);
            var files = Directory.GetFiles(directory, "*", SearchOption.AllDirectories).Where(f => Path.GetFullPath(f) != full).ToList();
            var buffer = new MemoryStream();
            using (IWriter writer = WriterFactory.Open(buffer, ArchiveType.Zip, new WriterOptions(CompressionType.Deflate) { LeaveStreamOpen = true }))
            {
                foreach (string file in files)
                    writer.Write(file.Substring(directory.Length).TrimStart(Path.DirectorySeparatorChar, '/'), file);
            }
            byte[] data = buffer.ToArray();
            if (VolumeSize <= 0 || data.Length <= VolumeSize)
            {
                File.WriteAllBytes(archiveName, data);
                return;
            }
            for (int part = 0; part * (long)VolumeSize < data.Length; part++)
            {
                int length = (int)Math.Min(VolumeSize, data.Length - part * (long)VolumeSize);
                using (var volume = File.Create(archiveName + "." + (part + 1).ToString("000")))
                    volume.Write(data, part * VolumeSize, length);
            }
        }
    }
}
