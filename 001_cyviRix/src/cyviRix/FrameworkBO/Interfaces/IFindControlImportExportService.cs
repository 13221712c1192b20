/*
 * Declares export of find-control items as a string, either one item or all of them, with flags
 * for system items and a generic format. It also declares import of an XmlDocument into a find
 * table, returning a Guid. Helper methods read names from a ListFindControlBehavior and choose the
 * format.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Xml;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IFindControlImportExportService
    {
        string Export(ObjectContext objectContext, string businessObjectName, Guid itemUid, Guid findTableUid, bool includeSystemItems, bool genericExportFormat);
        string ExportAll(ObjectContext objectContext, string businessObjectName, Guid findTableUid, bool includeSystemItems);
        Guid Import(ObjectContext objectContext, Guid findTableUid, XmlDocument doc);
        string GetExportBusinessObjectName(ListFindControlBehavior find);
        string GetLicenseCodeColumnName(ListFindControlBehavior find);

        bool ShouldUseGenericExportFormat(string findControlId);
    }
}
