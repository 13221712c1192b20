using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Net;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Replication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using log4net;
using SevenZip;
using System.Data;

namespace cyviRix.Framework.Replication
{
    public partial class ReplicationUtilities : IReplicationUtilities, IDisposable
    {
        #region Protected methods
        /// <summary>
        /// This method compresses the files that are saved in the directoryName into a 7z archive.
        /// </summary>
        /// <param name="directoryName">The directory name where the files to be compressed are stored.</param>
        /// <param name="fileName">The name of the file that wish to be compressed.</param>
        /// <param name="zipFileSize">The volume size of the zipped files.</param>
        /// <param name="logger">The logger to log the error.</param>
        /// <param name="compressedFileName">The zip file name created</param>
        /// <param name="compressData">The data that available to be compressed</param>
        protected void Zip(string directoryName, string fileName, long zipFileSize, ILog logger,
            out string compressedFileName, out string compressData)
        {
            try
            {
                compressedFileName = string.Empty;
                compressData = string.Empty;

                // && binds tighter than ||, so this block runs when the directory exists, or
                // whenever fileName is non-empty even if the directory is missing.
                if (!string.IsNullOrEmpty(directoryName) && Directory.Exists(directoryName) || !string.IsNullOrEmpty(fileName))
                {
                    // The .7z suffix must be in place before the file listing below, which matches
                    // fileName + "*" to pick up every volume part.
                    if (!fileName.EndsWith(".7z"))
                    {
                        fileName += @".7z";
                    }

                    SevenZipCompressor compressor = new SevenZipCompressor();
                    compressor.ArchiveFormat = OutArchiveFormat.SevenZip;
                    compressor.CompressionMode = CompressionMode.Create;
                    compressor.TempFolderPath = Path.GetTempPath();
                    // The volume size is cast to int, so a long above int.MaxValue does not keep
                    // its value in an unchecked context.
                    compressor.VolumeSize = (int)zipFileSize;
                    compressor.DefaultItemName = fileName;

                    string compressFileName = Path.Combine(directoryName, fileName);
                    compressor.CompressDirectory(directoryName, compressFileName);
                    DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
                    // Deleting the exported .fmt and .dat files only after CompressDirectory has
                    // returned keeps them on disk if compression throws.
                    ReplicationConfigUtil.DeleteFile(directoryName, @"*.fmt", logger);
                    ReplicationConfigUtil.DeleteFile(directoryName, @"*.dat", logger);

                    // In case the compressed file is the size of multiple zips, find the first zip file and send
                    List<FileInfo> compressedFileInfo = directoryInfo.GetFiles(fileName + "*").OrderBy(s => s.FullName).ToList();

                    // Parts sort by full name, so for split archives the first volume comes first
                    // in the list.
                    if (compressedFileInfo != null && compressedFileInfo.Count() > 0)
                    {
                        var firstFile = compressedFileInfo.FirstOrDefault();
                        if (firstFile != null)
                        {
                            // Only the first part's content goes back now. LoadDataFile returns an
                            // empty string on a read failure, so compressData can be empty while
                            // the file list is still built.
                            compressData = this.LoadDataFile(firstFile.FullName, logger);
                            //create multiple files to be processed
                            compressedFileName = string.Format("<{0}>\r\n{1}</{0}>", "files",
                              compressedFileInfo.Select(s => string.Format("\t<{0} {1}=\"{2}\" {3}=\"{4}\" {5}=\"{6}\" />\r\n", "file", "name", s.FullName, "CreationTimeUtc", s.CreationTimeUtc.ToString(), "Processed", bool.FalseString)).Aggregate((current, next) => current + next));

                            //Update the processed to be true.
                            string fileCondition = string.Format(@"file[@name=""{0}""]", firstFile.FullName);
                            var filesElement = XElement.Parse(compressedFileName);
                            var fileElement = filesElement.XPathSelectElement(fileCondition);

                            if (fileElement != null)
                            {
                                fileElement.SetAttributeValue<bool>("Processed", true, true);
                            }

                            // The out value is replaced with the re-serialized XML so it carries
                            // the Processed flag of the first part.
                            compressedFileName = filesElement.ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException(logger, "Error occurs in " + this.GetType().ToString(), ex);
                // The exception is logged and rethrown, so callers never receive partial out
                // values from a failed archive.
                throw;
            }
        }

        /// <summary>
        /// This method convert files to string in order to transfer over.
        /// </summary>
        /// <param name="fileName">the file full name (including the file path) to be converted</param>
        /// <param name="logger">The logger for logging</param>
        /// <returns>Returns the converted string of the file.</returns>
        protected string LoadDataFile(string fileName, ILog logger)
        {
            try
            {
                // Load the file into a base64 string
                using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
                {
                    var onebyte = new byte[ReplicationConstants._MaxDataLenghtToRead];
                    using (MemoryStream memory = new MemoryStream())
                    {
                        int read;
                        // The file is copied in 4096-byte chunks into memory, so the whole file is
                        // held in memory at once. Base64 output is 4/3 of the input, so a
                        // 3000-byte file becomes 4000 characters.
                        while ((read = br.Read(onebyte, 0, ReplicationConstants._MaxDataLenghtToRead)) > 0)
                        {
                            memory.Write(onebyte, 0, read);
                        }
                        memory.Seek(0, SeekOrigin.Begin);
                        return Convert.ToBase64String(memory.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                // A read failure is only logged. The caller gets an empty string, not an
                // exception.
                Logging.LogException(logger, string.Format("Error occurs in {0}, load file={1}", this.GetType().ToString(), fileName), ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// This method returns the exportprocesssp specified in the DownloadConfiguration.xml
        /// </summary>
        /// <param name="tableToProcess">The tables for replication client to process.</param>
        /// <param name="processorElement">The config element for Export processor defined in the DownloadConfiguration.xml</param>
        /// <returns>Returns the export process stored procedure (ExportProcessSp) for the specified tableToProcess</returns>
        protected string ExportProcessSP(string tableToProcess, XElement processorElement)
        {
            string exportprocesssp = string.Empty;
            // Only the "<tables" prefix is checked. XML that is malformed after that prefix makes
            // XElement.Parse throw, and the finally block does not catch it.
            if (!string.IsNullOrEmpty(tableToProcess) &&
                tableToProcess.StartsWith("<tables") &&
                processorElement != null)
            {
                XElement tableElement = null;

                try
                {
                    // This yields the first processor child, in config order, whose name equals
                    // the DownloadType of any table. When several tables match, only one stored
                    // procedure name is returned.
                    tableElement = (from s in processorElement.Elements()
                                    join t in XElement.Parse(tableToProcess).Elements() on
                                        s.GetAttributeValue<string>("name", string.Empty) equals
                                        t.GetAttributeValue<string>("DownloadType", string.Empty)
                                    select s).Distinct().FirstOrDefault();

                    if (tableElement != null)
                    {
                        // An empty string comes back when nothing matches or when the attribute is
                        // absent.
                        exportprocesssp = tableElement.GetAttributeValue<string>("ExportProcessSP",
                            string.Empty);
                    }
                }
                finally
                {
                    tableElement = null;
                }
            }
            return exportprocesssp;
        }

        /// <summary>
        /// This method returns the processsp specified in the DownloadConfiguration.xml
        /// </summary>
        /// <param name="tableToProcess">The tables for replication client to process.</param>
        /// <param name="processorElement">The config element defined in the DownloadConfiguration.xml</param>
        /// <returns>Returns the process stored procedure for the specified tableToProcess</returns>
        protected string ProcessSP(string tableToProcess, XElement processorElement)
        {
            string processsp = string.Empty;
            if (!string.IsNullOrEmpty(tableToProcess) &&
                tableToProcess.StartsWith("<tables") &&
                processorElement != null)
            {
                XElement tableElement = null;

                try
                {
                    // This uses the same matching rule as ExportProcessSP, so both look up the
                    // same config element for a given table list.
                    tableElement = (from s in processorElement.Elements()
                                    join t in XElement.Parse(tableToProcess).Elements() on
                                        s.GetAttributeValue<string>("name", string.Empty) equals
                                        t.GetAttributeValue<string>("DownloadType", string.Empty)
                                    select s).Distinct().FirstOrDefault();

                    if (tableElement != null)
                    {
                        processsp = tableElement.GetAttributeValue<string>("ProcessSP",
                            string.Empty);
                    }
                }
                finally
                {
                    tableElement = null;
                }
            }
            return processsp;
        }

        /// <summary>
        /// This method returns the actual data of the tableName and column specified from the given PrmDataSet.
        /// </summary>
        /// <param name="ds">Fromt this dataset, the actual data will be retrieved.</param>
        /// <param name="tableName">The name of the table which will be used in the PrmDataSet.</param>
        /// <param name="column">The column that will be used to retrieved the data from the PrmDataSet</param>
        /// <returns>Returns the actual data of the table name and column specified</returns>
        protected object GetData(PrmDataSet ds, string tableName, string column)
        {
            object retVal = null;

            // Only the first row of the named table is read. A missing table, an empty table or a
            // DBNull value all give null.
            if (ds != null && ds.Tables.Count > 0)
            {
                DataTable table = ds.Tables[tableName];

                if (table != null && table.Rows.Count > 0)
                {
                    DataRow row = table.Rows[0];

                    // DataRow.IsNull throws for a column name that the table does not have, so a
                    // wrong column is not reported as null.
                    if (!row.IsNull(column))
                    {
                        retVal = row[column];
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The counter is checked after each append, so numberToInclude + 1 GUIDs are written. For
        /// example, 2 gives three GUIDs, and 0 or a negative value gives one.
        /// </summary>
        private string buildGuidListForTrace(List<Guid> guidList, int numberToInclude)
        {
            if (guidList == null)
            {
                return string.Empty;
            }

            try
            {
                StringBuilder builder = new StringBuilder();
                foreach (Guid guid in guidList)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(",");
                    }
                    builder.Append(guid.ToString());
                    if (numberToInclude <= 0)
                    {
                        break;
                    }
                    numberToInclude--;
                }
                return builder.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Throws a Replication Server Shut Down exception if the request channel 
        /// that was faulted or closed during a file upload.
        /// </summary>
        /// <param name="sender">The faulted or closed request channel.</param>
        /// <param name="e">Extra event data. Not used.</param>
        private void faultedHandler(object sender, EventArgs e)
        {
            string sessionId = string.Empty;
            string remoteUri = string.Empty;

            try
            {
                // A sender that is not an IContextChannel makes this cast throw. The catch below
                // absorbs that, and both values then show as N/A.
                if ((System.ServiceModel.IContextChannel)sender != null)
                {
                    sessionId = ((System.ServiceModel.IContextChannel)sender).SessionId;

                    EndpointAddress remoteAddress = ((System.ServiceModel.IContextChannel)sender).RemoteAddress;
                    if (remoteAddress != null)
                    {
                        remoteUri = remoteAddress.Uri.ToString();
                    }
                }
            }
            catch
            {
                //logging, happy to swallow since this is just intended for logging only
            }

            string message = string.Format("Request channel ({0}, {1}) faulted or closed.",
                !string.IsNullOrEmpty(sessionId) ? sessionId : "N/A",
                !string.IsNullOrEmpty(remoteUri) ? remoteUri : "N/A");

            // Logging failures are ignored so the exception below is still raised.
            try
            {
                ILog logger = Logging.MyAppLogger;
                Logging.LogMessage(logger, message);
            }
            catch
            {
                //log, but otherwise ignore, the important part is to throw proper exception
            }
            // This handler always throws, whether or not the session details could be read.
            throw new ReplicationShutdownException(message);
        }
        #endregion

        #region Public static methods
        /// <summary>
        /// This always returns null so the caller can write the result back over its own reference
        /// to clear it. The ref flag is reset to false so a later call defaults to DisposeClient.
        /// </summary>
        public static WCFClientChannel<IReplicationUtilities> DisposeConnection(
                WCFClientChannel<IReplicationUtilities> utilities, ref bool disposeAndClose)
        {
            if (utilities != null)
            {
                try
                {
                    // When the flag is true the client is disposed and closed; when false it is
                    // only disposed.
                    if (disposeAndClose)
                    {
                        WCFConnectionCache.DisposeAndCloseClient(utilities);
                    }
                    else
                    {
                        WCFConnectionCache.DisposeClient(utilities);
                    }
                }
                catch
                {
                }
                utilities = null;
            }
            disposeAndClose = false;
            return null;
        }

        /// <summary>
        /// This overload has the same rules for IClientCacheManager channels: it returns null,
        /// resets the flag and swallows any error.
        /// </summary>
        public static WCFClientChannel<IClientCacheManager> DisposeConnection(
                WCFClientChannel<IClientCacheManager> utilities, ref bool disposeAndClose)
        {
            if (utilities != null)
            {
                try
                {
                    if (disposeAndClose)
                    {
                        WCFConnectionCache.DisposeAndCloseClient(utilities);
                    }
                    else
                    {
                        WCFConnectionCache.DisposeClient(utilities);
                    }
                }
                catch
                {
                }
                utilities = null;
            }
            disposeAndClose = false;
            return null;
        }
        #endregion
    }
}
