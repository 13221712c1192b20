/*
 * Puts thin wrappers over System.IO file, folder and file-info calls behind interfaces, each
 * paired with a factory that returns a new wrapper on every call. Every member forwards straight
 * to the matching System.IO call, so its results and exceptions are those of System.IO. Code
 * written against the interfaces and factories can be given other implementations.
 */
using System.IO;

namespace cyviRix.Framework.Util
{
    /// <summary>File reads behind an interface (System.IO.File).</summary>
    public interface IFileIoWrapper
    {
        bool Exists(string path);
        string ReadAllText(string path);
    }

    public class FileIoWrapper : IFileIoWrapper
    {
        /// <summary>
        /// File.Exists returns false, without throwing, for a null, invalid or inaccessible path as
        /// well as for a missing file.
        /// </summary>
        public bool Exists(string path) { return File.Exists(path); }
        /// <summary>
        /// File.ReadAllText detects the encoding from a byte order mark and otherwise reads UTF-8.
        /// A missing file throws rather than returning null, and Exists can be checked first.
        /// </summary>
        public string ReadAllText(string path) { return File.ReadAllText(path); }
    }

    public interface IFileIoFactory
    {
        IFileIoWrapper Create();
    }

    public class FileIoFactory : IFileIoFactory
    {
        public IFileIoWrapper Create() { return new FileIoWrapper(); }
    }

    /// <summary>Folder listing behind an interface (System.IO.Directory).</summary>
    public interface IDirectoryWrapper
    {
        string[] GetFiles(string path, string searchPattern);
    }

    public class DirectoryWrapper : IDirectoryWrapper
    {
        /// <summary>
        /// Directory.GetFiles searches the top folder only and returns full matching paths prefixed
        /// with path. It throws when the folder does not exist.
        /// </summary>
        public string[] GetFiles(string path, string searchPattern) { return Directory.GetFiles(path, searchPattern); }
    }

    public interface IDirectoryWrapperFactory
    {
        IDirectoryWrapper Create();
    }

    public class DirectoryWrapperFactory : IDirectoryWrapperFactory
    {
        public IDirectoryWrapper Create() { return new DirectoryWrapper(); }
    }

    /// <summary>One file behind an interface (System.IO.FileInfo).</summary>
    public interface IFileInfoWrapper
    {
        bool Exists { get; }
        string FullName { get; }
        string Name { get; }
        void Delete();
        void CopyTo(string destFileName, bool overwrite);
    }

    public class FileInfoWrapper : IFileInfoWrapper
    {
        /// <summary>
        /// The FileInfo is made once per wrapper and never replaced, so one wrapper always stands
        /// for the same path.
        /// </summary>
        readonly FileInfo fileInfo;

        /// <summary>
        /// Constructing a FileInfo does not touch the disk or need the file to exist, but a null or
        /// empty name throws here.
        /// </summary>
        public FileInfoWrapper(string fileName) { fileInfo = new FileInfo(fileName); }

        public bool Exists { get { return fileInfo.Exists; } }
        public string FullName { get { return fileInfo.FullName; } }
        public string Name { get { return fileInfo.Name; } }
        public void Delete() { fileInfo.Delete(); }
        /// <summary>
        /// With overwrite false, an existing destination throws. The FileInfo that CopyTo returns
        /// is discarded, so this wrapper still refers to the source file.
        /// </summary>
        public void CopyTo(string destFileName, bool overwrite) { fileInfo.CopyTo(destFileName, overwrite); }
    }

    public interface IFileInfoFactory
    {
        IFileInfoWrapper Create(string fileName);
    }

    public class FileInfoFactory : IFileInfoFactory
    {
        public IFileInfoWrapper Create(string fileName) { return new FileInfoWrapper(fileName); }
    }

    /// <summary>One folder behind an interface (System.IO.DirectoryInfo).</summary>
    public interface IDirectoryInfoWrapper
    {
        void CreateSubdirectory(string path);
    }

    public class DirectoryInfoWrapper : IDirectoryInfoWrapper
    {
        readonly DirectoryInfo directoryInfo;

        public DirectoryInfoWrapper(string path) { directoryInfo = new DirectoryInfo(path); }

        /// <summary>
        /// path is taken relative to this folder, and folders that already exist along it are not
        /// an error.
        /// </summary>
        public void CreateSubdirectory(string path) { directoryInfo.CreateSubdirectory(path); }
    }

    public interface IDirectoryInfoFactory
    {
        IDirectoryInfoWrapper Create(string path);
    }

    public class DirectoryInfoFactory : IDirectoryInfoFactory
    {
        public IDirectoryInfoWrapper Create(string path) { return new DirectoryInfoWrapper(path); }
    }
}
