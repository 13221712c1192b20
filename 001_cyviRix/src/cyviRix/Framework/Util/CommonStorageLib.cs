using System.IO;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The folder the program keeps its working and debug files in.
    /// </summary>
    public static class CommonStorageLib
    {
        /// <summary>The storage folder, ending with a directory separator.</summary>
        public static string BaseFolder
        {
            get
            {
                string folder = Path.Combine(Path.GetTempPath(), "cyviRix") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Creates (or overwrites) the file under the storage folder.</summary>
        public static FileStream CreateFile(string fileName)
        {
            string path = Path.Combine(BaseFolder, fileName.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
        }
    }
}
