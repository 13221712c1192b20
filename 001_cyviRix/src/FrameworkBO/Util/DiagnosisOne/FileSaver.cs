/*
 * Writes request, response, generated CCDA and zipped payloads to timestamped files in a CDS
 * folder under the common storage base, but only when a product parameter enables it.
 * CreateFileSaver reads that flag once, and each save method checks the cached value and returns
 * at once when saving is off. Each save builds a name from the request type, the payload kind and
 * the current time, creates the folder if needed and writes the file.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.DiagnosisOne
{
    class FileSaver : IFileSaver
    {
        private readonly string requestType;
        private readonly bool saveToFileEnabled;

        /// <summary>
        /// Private, so instances come only from CreateFileSaver with the flag already read.
        /// </summary>
        private FileSaver(bool saveToFileEnabled, string requestType)
        {
            this.saveToFileEnabled = saveToFileEnabled;
            this.requestType = requestType;
        }

        public bool SaveToFileEnabled
        {
            get { return saveToFileEnabled; }
        }

        /// <summary>
        /// Create a FileSaver instance that will manage the saving of the request and response files.
        /// </summary>
        public static IFileSaver CreateFileSaver(ObjectContext objectContext, string requestType)
        {
            bool saveToFileEnabled = IsSaveToFileEnabled(objectContext);
            return new FileSaver(saveToFileEnabled, requestType);
        }

        /// <summary>
        /// A missing parameter leaves saving off.
        /// </summary>
        public static bool IsSaveToFileEnabled(ObjectContext objectContext)
        {
            bool retval = false;

            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);
            ListProductParameter listProductParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneSaveToFileEnabled);
            if (listProductParameter != null)
                retval = listProductParameter.BoolValue;
            
            return retval;
        }
        
        public void SaveGeneratedCcdaToFile(string xmltext, string nameModifier)
        {
            if (!SaveToFileEnabled)
                return;
            // Name example: request type "EvaluatePatientService" with nameModifier "v1" gives
            // EvaluatePatientService_ccda_v1_ followed by a 14-digit yyyyMMddHHmmss stamp and
            // .xml.
            FileStream fs = CreateFile(CreateFileName(requestType + "_ccda_" + nameModifier + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml"));
            StreamWriter sw2 = new StreamWriter(fs);
            sw2.Write(xmltext);
            sw2.Close();
        }

        public void SaveRequestToFile(string xmltext)
        {
            if (!SaveToFileEnabled)
                return;
            // Two saves of the same kind within one second get the same name, and FileMode.Create
            // replaces the earlier file.
            FileStream fs = CreateFile(CreateFileName(requestType + "_request_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml"));
            StreamWriter sw2 = new StreamWriter(fs);
            sw2.Write(xmltext);
            sw2.Close();
        }

        public void SaveResponseToFile(string xmltext)
        {
            if (!SaveToFileEnabled)
                return;
            FileStream fs = CreateFile(CreateFileName(requestType + "_response_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml"));
            StreamWriter sw2 = new StreamWriter(fs);
            sw2.Write(xmltext);
            sw2.Close();
        }

        public void SaveZipContentsToFile(byte[] zipped)
        {
            if (!SaveToFileEnabled)
                return;
            // Shares the _request_ stem with the XML request file; only the .zip extension keeps
            // the two apart.
            FileStream fs = CreateFile(CreateFileName(requestType + "_request_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip"));
            fs.Write(zipped, 0, zipped.Length);
            fs.Close();
        }

        private FileStream CreateFile(string fileNameWithExtension)
        {
            return new FileStream(CreateFileName(fileNameWithExtension), FileMode.Create, FileAccess.ReadWrite);
        }

        private string CreateFileName(string fileNameWithExtension)
        {
            string fileDirectory = DefaultDirectory();
            string fileName = Path.Combine(fileDirectory, fileNameWithExtension);
            return fileName;
        }

        /// <summary>
        /// The folder is checked on every save and recreated if absent, so removing it between
        /// saves does not stop later writes.
        /// </summary>
        private string DefaultDirectory()
        {
            string AssemblyLocation = CommonStorageLib.BaseFolder + "CDS";
            CreateSubDirectoryIfNeeded(AssemblyLocation);
            return AssemblyLocation;
        }

        private void CreateSubDirectoryIfNeeded(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);
        }
    }
}
