/*
 * Builds the file name for a generated patient document. CreateFileName looks up a name format by
 * uid and converts its stored template properties. If that yields properties, the entity is
 * formatted through NameFormatTemplateFormatter. Otherwise it falls back to a fixed
 * "PatientDocument" prefix with the patient's name and a timestamp. Both paths finish in
 * FileNameHelper.CreateFileName with the caller's extension.
 */
using System;
using System.ComponentModel.Design;
using System.Text;
using System.Text.RegularExpressions;
using FrameworkBO.Util.NameFormat;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NameFormat;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    /// <summary>
    ///     Create patient document file name.
    /// </summary>
    public class PatientDocumentFileNameCreator
    {
        /// <summary>
        ///     Create the patient document file name and make sure it does not exist already.
        /// </summary>
        /// <param name="objectContext">
        ///     The <see cref="ObjectContext" />
        /// </param>
        /// <param name="eo">
        ///     The <see cref="IEntityObject" />
        /// </param>
        /// <param name="nameFormatUid">The <see cref="Guid" /> of the name format to use.</param>
        /// <param name="fileExtension">The file extension</param>
        /// <returns>The name to save the patient document.</returns>
        public static string CreateFileName(
            ObjectContext objectContext,
            IEntityObject eo,
            Guid nameFormatUid,
            string fileExtension)
        {
            ListNameFormat listNameFormat = FindNameFormat(objectContext, nameFormatUid);

            // A missing name format yields null here, which routes the call to the fallback path
            // below.
            NameFormatTemplateProperties templateProperties = GetNameFormatTemplateProperties(listNameFormat);

            if (templateProperties != null)
            {
                // The template path accepts any entity type, such as a visit or a patient, because
                // the formatter receives the entity object itself.
                return CreateFileNameFromTemplateProperties(eo, templateProperties, fileExtension);
            }

            // The fallback needs Person.FullName, so only a Patient is accepted; any other entity
            // type raises an ArgumentException naming that type.
            if (!(eo is Patient))
            {
                throw new ArgumentException("The EntityObject is not of type Patient, it is " + eo.GetType().Name);
            }

            Patient tmpPatient = eo as Patient;

            // The timestamp is the current local time, not the creation time held by the caller.
            return CreateFileName(
                tmpPatient.Person.FullName,
                DateTime.Now,
                fileExtension,
                "PatientDocument");
        }

        private static string CreateFileName(
            string patientName,
            DateTime creationTime,
            string fileExtension,
            string prefix)
        {
            var tmpStringBuilder = new StringBuilder();
            tmpStringBuilder.Append(prefix);

            if (!string.IsNullOrEmpty(patientName))
            {
                // Periods and commas are stripped from the name, so "Smith, Jo." becomes "Smith
                // Jo" and the result starts "PatientDocument_Smith Jo_".
                tmpStringBuilder.Append("_" + Regex.Replace(patientName, @"[.,]", ""));
            }

            // The format gives 18 digits: year, month, day, hour, minute and second, then four
            // digits of fractional seconds.
            tmpStringBuilder.Append("_" + creationTime.ToString("yyyyMMddHHmmssffff"));

            string tmpResult = FileNameHelper.CreateFileName(
                tmpStringBuilder.ToString(),
                fileExtension,
                false);

            return tmpResult;
        }

        private static string CreateFileNameFromTemplateProperties(
            IEntityObject eo,
            NameFormatTemplateProperties templateProperties,
            string fileExtension)
        {
            NameFormatTemplateFormatter formatter = new NameFormatTemplateFormatter();
            
            string tmpFileName = formatter.Format(eo, templateProperties);

            string tmpResult = FileNameHelper.CreateFileName(tmpFileName, fileExtension, false);

            return tmpResult;
        }

        private static ListNameFormat FindNameFormat(ObjectContext objectContext, Guid nameFormatUid)
        {
            // An empty uid falls back to the default patient document name format.
            Guid tmpNameFormatUid = nameFormatUid == Guid.Empty
                ? SystemGuid.NameFormatDefaultPatientDocumentUid
                : nameFormatUid;

            ListNameFormatFactory tmpListNameFormatFactory = new ListNameFormatFactory(objectContext);

            ListNameFormat tmpResult = tmpListNameFormatFactory.FindObject(tmpNameFormatUid);

            return tmpResult;
        }

        private static NameFormatTemplateProperties GetNameFormatTemplateProperties(ListNameFormat listNameFormat)
        {
            if (listNameFormat == null)
            {
                return null;
            }

            // The template properties are stored as XML on the name format and parsed here.
            var tmpResult =
                NameFormatRepository.XmlToNameFormatTemplateProperties(listNameFormat.TemplateProperties);

            return tmpResult;
        }
    }
}
