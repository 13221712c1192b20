/*
 * Produces a statement file name for an account responsible party. CreateFileName looks up a name
 * format, defaulting to the patient-document format when no uid is given. If that format yields
 * template properties, NameFormatTemplateFormatter builds the base name; otherwise a
 * Statement-prefixed name with a timestamp is built. Every path ends in
 * FileNameHelper.CreateFileName with the requested extension.
 */
using System;
using System.Text;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NameFormat;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementFileNameCreator
    {
        public static string CreateFileName(ObjectContext objectContext, AccountResponsibleParty arp, Guid nameFormatUid, string fileExtension)
        {
            ListNameFormat nameFormat = FindNameFormat(objectContext, nameFormatUid);
            NameFormatTemplateProperties templateProperties = GetNameFormatTemplateProperties(nameFormat);
            if (templateProperties != null)
            {
                return CreateFileNameFromTemplateProperties(arp, templateProperties, fileExtension);
            }            
            // This fallback uses arp.Person when present, and arp.Name for a corporation party
            // without a person.
            return CreateFileName(arp.Person != null ? arp.Person.FullName : arp.Name, DateTime.Now, fileExtension, "Statement");
        }
        
        /// <summary>
        /// Reached only from the fallback in CreateFileName, when no template properties are
        /// available.
        /// </summary>
        static string CreateFileName(string arpName, DateTime creationTime, string fileExtension, string prefix)
        {
            string baseFileName = CreateBaseFileName(arpName, creationTime, prefix);
            string fileName = FileNameHelper.CreateFileName(baseFileName, fileExtension, false);
            return fileName;
        }

        static string CreateFileNameFromTemplateProperties(AccountResponsibleParty arp, NameFormatTemplateProperties templateProperties, string fileExtension)
        {
            var formatter = new FrameworkBO.Util.NameFormat.NameFormatTemplateFormatter();
            string baseFileName = formatter.Format(arp, templateProperties);
            // An empty formatter result falls back to the Statement prefix, the party Name and the
            // current time.
            if (string.IsNullOrEmpty(baseFileName))
            {
                baseFileName = CreateBaseFileName(arp.Name, DateTime.Now, "Statement");                
            }
            string fileName = FileNameHelper.CreateFileName(baseFileName, fileExtension, false);
            return fileName;
        }

        /// <summary>
        /// Joins the prefix, the party name with periods and commas removed, and a timestamp with
        /// four fraction digits, using underscores. For example, prefix Statement and name "A, B."
        /// give Statement_A B_ followed by the yyyyMMddHHmmssffff stamp. An empty name drops its
        /// segment.
        /// </summary>
        static string CreateBaseFileName(string arpName, DateTime creationTime, string prefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(prefix);
            if(!string.IsNullOrEmpty(arpName))
            {
                sb.Append("_" + System.Text.RegularExpressions.Regex.Replace(arpName, @"[.,]", ""));
            }
            sb.Append("_" + creationTime.ToString("yyyyMMddHHmmssffff"));
            return sb.ToString();
        }

        static ListNameFormat FindNameFormat(ObjectContext objectContext, Guid nameFormatUid)
        {
            // An empty uid selects the system default patient-document name format.
            var nameFormat = nameFormatUid != Guid.Empty ? nameFormatUid : SystemGuid.NameFormatDefaultPatientDocumentUid;
            var factory = new ListNameFormatFactory(objectContext);
            return factory.FindObject(nameFormat);
        }

        static NameFormatTemplateProperties GetNameFormatTemplateProperties(ListNameFormat listNameFormat)
        {
            // A format that is not found yields null, which sends CreateFileName to its fallback.
            if(listNameFormat == null)
                return null;
            var properties = NameFormatRepository.XmlToNameFormatTemplateProperties(listNameFormat.TemplateProperties);
            return properties;
        }
    }
}
