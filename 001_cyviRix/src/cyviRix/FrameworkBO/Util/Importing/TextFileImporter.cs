/*
 * Scans one configured folder for files that match a search pattern and hands each file's full
 * text to an import action. Import lists the files once, then for each file ImportFile reads the
 * text, calls the action and runs CleanUp. CleanUp can copy the file into an ImportedFiles or
 * ErrorFiles subfolder, and then it always deletes the original. Errors are logged and become a
 * false result for that file, so one bad file does not stop the run. File access goes through the
 * injected factories, except for the subfolder existence checks.
 */
using System;
using System.IO;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.Util.Importing
{
    public class TextFileImporter : ITextFileImporter
    {
        private readonly IFileIoFactory _fileIoFactory;
        private readonly IDirectoryWrapperFactory _directoryWrapperFactory;
        private readonly IFileInfoFactory _fileInfoFactory;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly ILogByAssemblyLogger _logger;

        public TextFileImporter(IFileIoFactory fileIoFactory,
            IDirectoryWrapperFactory directoryWrapperFactory,
            IFileInfoFactory fileInfoFactory, 
            IDirectoryInfoFactory directoryInfoFactory, 
            ILogByAssemblyLogger logger)
        {
            _fileIoFactory = fileIoFactory;
            _directoryWrapperFactory = directoryWrapperFactory;
            _fileInfoFactory = fileInfoFactory;
            _directoryInfoFactory = directoryInfoFactory;
            _logger = logger;
        }

        /// <summary>
        /// Returns the number of files attempted and the number the action accepted; e.g. three
        /// matching files with the action returning true for two gives (3, 2).
        /// </summary>
        public (int processedCount, int importedSuccessfully) Import(TextFileImportConfig importConfig,
            ITextFileImportAction importAction)
        {
            int processedCount = 0;
            int importedSuccessfully = 0;

            // A disabled config returns (0, 0) without touching the folder or logging.
            if (!importConfig.ImportEnabled)
            {
                return (processedCount, importedSuccessfully);
            }

            string[] fileNames = GetFileNames(importConfig.Path, importConfig.SearchPattern);

            foreach (string fileName in fileNames)
            {
                // processedCount grows for every listed file, and that includes files that
                // vanished, failed to read or were rejected.
                bool processed = ImportFile(importAction, importConfig, fileName);
                if (processed)
                {
                    importedSuccessfully++;
                }
                
                processedCount++;
            }

            _logger.Instance().InfoFormat("TextFileImporter Processed Count {0}", processedCount);

            return (processedCount, importedSuccessfully);
        }

        /// <summary>
        /// True only when the action's Perform returned true and cleanup finished without throwing.
        /// </summary>
        private bool ImportFile(ITextFileImportAction importAction, TextFileImportConfig importConfig, string fileName)
        {
            try
            {
                IFileIoWrapper fileIoWrapper = _fileIoFactory.Create();

                // A file removed after listing is skipped with no cleanup or copy.
                if (!fileIoWrapper.Exists(fileName))
                {
                    return false;
                }

                IFileInfoWrapper fileInfo = _fileInfoFactory.Create(fileName);
                string text = ReadFileContent(fileIoWrapper, fileInfo);

                var processed = false;
                // text is null only when the file info reports the file missing, and then the file
                // still goes through cleanup as not processed.
                if (text != null)
                {
                    // The inner catch means an exception from the action still reaches CleanUp, so
                    // the file is deleted (and copied to ErrorFiles if configured) rather than
                    // left in the folder.
                    try
                    {
                        processed = importAction.Perform(text);
                    }
                    catch (Exception e)
                    {
                        _logger.Instance().Error("Unable to import text file " + fileName, e);
                    }
                }

                CleanUp(importConfig, fileInfo, processed);

                return processed;
            }
            catch (Exception e)
            {
                _logger.Instance().Error("Unable to import text file " + fileName, e);
                return false;
            }
        }

        /// <summary>
        /// A missing or invalid folder is logged and gives an empty list, so Import then returns
        /// (0, 0).
        /// </summary>
        private string[] GetFileNames(string path, string searchPattern)
        {
            try
            {
                IDirectoryWrapper directoryWrapper = _directoryWrapperFactory.Create();
                return directoryWrapper.GetFiles(path, searchPattern);
            }
            catch (Exception e)
            {
                _logger.Instance().Error($"TextFileImporter invalid file path {path} ", e);
                return Array.Empty<string>();
            }
        }

        private string ReadFileContent(IFileIoWrapper fileIoWrapper, IFileInfoWrapper fileInfo)
        {
            if (!fileInfo.Exists) return null;

            string text = fileIoWrapper.ReadAllText(fileInfo.FullName);
            return text;
        }

        /// <summary>
        /// The finally block deletes the source even when copying it throws; that exception then
        /// goes up to ImportFile's outer catch.
        /// </summary>
        private void CleanUp(TextFileImportConfig importConfig, IFileInfoWrapper fileInfo, bool processed)
        {
            try
            {
                KeepFileIfRequested(importConfig, fileInfo, processed);
            }
            finally
            {
                fileInfo.Delete();
            }
        }

        private void KeepFileIfRequested(TextFileImportConfig importConfig, IFileInfoWrapper fileInfo,
            bool processed)
        {
            // The import folder's directory wrapper is used only to create the keep subfolders
            // beneath it.
            IDirectoryInfoWrapper directoryInfo = _directoryInfoFactory.Create(importConfig.Path);

            if (processed)
            {
                KeepFileOnSuccess(importConfig, directoryInfo, fileInfo);
            }
            else
            {
                KeepFileOnError(importConfig, directoryInfo, fileInfo);
            }
        }

        private void KeepFileOnSuccess(TextFileImportConfig importConfig, IDirectoryInfoWrapper directoryInfo,
            IFileInfoWrapper fileInfo)
        {
            if (!importConfig.KeepFileOnSuccess) return;

            // Paths are built with a backslash separator, e.g. Path "D:\in" and file "a.json" give
            // the copy "D:\in\ImportedFiles\a.json".
            if (!Directory.Exists(importConfig.Path + @"\ImportedFiles"))
            {
                directoryInfo.CreateSubdirectory("ImportedFiles");
            }

            var copyPath = importConfig.Path + @"\ImportedFiles\" + fileInfo.Name;
            // Overwrite is on, so a later file with the same name replaces the earlier copy.
            fileInfo.CopyTo(copyPath, true);
            _logger.Instance().Error("Copied to ImportedFiles and import - file " + copyPath);
        }

        private void KeepFileOnError(TextFileImportConfig importConfig, IDirectoryInfoWrapper directoryInfo,
            IFileInfoWrapper fileInfo)
        {
            if (!importConfig.KeepFileOnError) return;

            // Same layout as the success branch, but under the ErrorFiles subfolder.
            if (!Directory.Exists(importConfig.Path + @"\ErrorFiles"))
            {
                directoryInfo.CreateSubdirectory("ErrorFiles");
            }

            var copyPath = importConfig.Path + @"\ErrorFiles\" + fileInfo.Name;
            fileInfo.CopyTo(copyPath, true);
            _logger.Instance().Error("Copied to ErrorFiles after import error import - file " + copyPath);
        }
    }
}
