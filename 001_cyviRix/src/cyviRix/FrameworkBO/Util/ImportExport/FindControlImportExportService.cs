/*
 * Wraps FrameworkBO.ImportExport for items that belong to a find table, passing the fixed item
 * type "FindTable" with the find table uid on every export and import. Export chooses between the
 * generic and the regular export format, and ExportAll is Export with Guid.Empty as the item uid
 * and the regular format. The helper methods work from a find control's behavior or id to give the
 * business object name to export, the license code column and whether the generic format applies.
 * Every call makes its own ImportExport instance, so calls share no state.
 */
using Neo.Core;
using System;
using System.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util.ImportExport
{
    public class FindControlImportExportService : IFindControlImportExportService
    {
        public string Export(ObjectContext objectContext, string businessObjectName, Guid itemUid, Guid findTableUid,
                                  bool includeSystemItems, bool genericExportFormat)
        {
            FrameworkBO.ImportExport importExport = new FrameworkBO.ImportExport();
            // The flag only picks which ImportExport method runs; both get the same arguments.
            if (genericExportFormat)
            {
                return importExport.ExportGenericFromObjectContext(objectContext, businessObjectName, itemUid, "FindTable", findTableUid,
                    includeSystemItems);
            }

            return importExport.ExportFromObjectContext(objectContext, businessObjectName, itemUid, "FindTable", findTableUid, includeSystemItems);
        }

        public string ExportAll(ObjectContext objectContext, string businessObjectName, Guid findTableUid, bool includeSystemItems)
        {
            // No single item uid is given, and the generic format is never used here, whatever
            // ShouldUseGenericExportFormat would say for the control.
            return Export(objectContext, businessObjectName, Guid.Empty, findTableUid, includeSystemItems,
                false);
        }

        public Guid Import(ObjectContext objectContext, Guid findTableUid, XmlDocument doc)
        {
            FrameworkBO.ImportExport importExport = new FrameworkBO.ImportExport();

            return importExport.ImportFromObjectContext(objectContext, "FindTable", findTableUid, doc);
        }

        public string GetExportBusinessObjectName(ListFindControlBehavior find)
        {
            // EditBusinessObject wins, and BusinessObject is the fallback only when it is null or
            // empty.
            string businessObject = find.EditBusinessObject;
            if (String.IsNullOrEmpty(businessObject))
            {
                businessObject = find.BusinessObject;
            }

            if (businessObject == "ListUserDefinedData")
            {
                return string.Format("{0}:FindTableUid='{1}'", businessObject, find.FindTableUid);
            }

            return businessObject;
        }

        public string GetLicenseCodeColumnName(ListFindControlBehavior find)
        {
            string id = find.Id;
            // Exact, case-sensitive id match: only these two controls report a license code
            // column, and every other id gives null.
            if (id == "ListAddIn" ||
                id == "ListFindTable")
            {
                return "LicenseCode";
            }

            return null;
        }

        public bool ShouldUseGenericExportFormat(string findControlId)
        {
            // Exact, case-sensitive match against four fixed control ids; any other id, null
            // included, gives false.
            if (findControlId == "ListGeneralNoteType" ||
                findControlId == "ListReport" ||
                findControlId == "ListVaccineAdmin" ||
                findControlId == "ObservationDefaultSettings")
            {
                return true;
            }

            return false;
        }
    }
}
