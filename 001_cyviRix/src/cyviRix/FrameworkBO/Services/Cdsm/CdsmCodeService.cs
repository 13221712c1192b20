/*
 * Keeps the AUC CDSM procedure code list in step with an incoming set, and gets a button status
 * from a stored procedure. ReconcileCodes first makes sure the find table with the fixed Uid
 * exists. It then loads the ListUserDefinedData rows tagged with that Uid and compares codes
 * ignoring case. It creates rows for new codes through AddCodes and deletes rows for codes that
 * are gone through RemoveCodes. All changes are made on the given objectContext, and nothing here
 * saves them. GetAucCdsmButtonStatus runs on its own and never throws: any failure gives
 * ButtonHidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Database;
using cyviRix.FrameworkBO.Interfaces.Cdsm;
using static cyviRix.Framework.Util.Logging;

using cyviRix.FrameworkBO.Services.Cdsm.Models;
using AppService.Core.Models.AucCdsm;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Cdsm
{
    public class CdsmCodeService : ICdsmCodeService
    {
        /// <summary>
        /// One Guid serves as the find table's key and as the FindTableUid on every code row, so
        /// changing it would stop GetExistingCodes from finding rows created under the old value.
        /// </summary>
        private Guid AucCdsmFindTableUid = new Guid("5104F92E-F97C-4A59-A0F3-436366DFADAF");

        public CdsmCodeService()
        {
        }

        public AucCdsmStatus GetAucCdsmButtonStatus(ObjectContext objectContext, string procedureCode, string modifier1, string modifier2
                                                    , string modifier3, string modifier4, Guid? visitUid)
        {
            try
            {
                // The sibling context is created and disposed around the call, but the command
                // itself runs on objectContext.
                using (objectContext.CreateSiblingContext())
                {
                    DataStoreCommand dscStoredProc = new DataStoreCommand {
                        CommandText = "GetProcAucCdsmStatus",
                        CommandType = System.Data.CommandType.StoredProcedure,
                    };

                    dscStoredProc.AddParameter("@procedureCode", procedureCode);
                    // A null or empty modifier is sent as DBNull, so the stored procedure receives
                    // SQL NULL rather than an empty string; the same rule applies to modifiers 2
                    // to 4.
                    if (!string.IsNullOrEmpty(modifier1)) { dscStoredProc.AddParameter("@modifier1", modifier1); } else { dscStoredProc.AddParameter("@modifier1", DBNull.Value); }
                    if (!string.IsNullOrEmpty(modifier2)) { dscStoredProc.AddParameter("@modifier2", modifier2); } else { dscStoredProc.AddParameter("@modifier2", DBNull.Value); }
                    if (!string.IsNullOrEmpty(modifier3)) { dscStoredProc.AddParameter("@modifier3", modifier3); } else { dscStoredProc.AddParameter("@modifier3", DBNull.Value); }
                    if (!string.IsNullOrEmpty(modifier4)) { dscStoredProc.AddParameter("@modifier4", modifier4); } else { dscStoredProc.AddParameter("@modifier4", DBNull.Value); }
                    // A missing visit is likewise passed as DBNull.
                    if (visitUid != null) { dscStoredProc.AddParameter("@visitUid", visitUid); } else { dscStoredProc.AddParameter("@visitUid", DBNull.Value); }
                    
                    // If the scalar is null, DBNull or not a boxed int, the "as int?" yields null
                    // and status becomes 0; any int is then cast to the enum even if no member has
                    // that value.
                    int status = (objectContext.ExecuteScalar(dscStoredProc) as int?) ?? 0;
                    return (AucCdsmStatus)status;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including a missing stored procedure or a database error, is
                // logged and turned into the hidden status instead of reaching the caller.
                MyLogger.Error("Failed to get AucCdsm button status", ex);
                return AucCdsmStatus.ButtonHidden;
            }
        }

        /// <summary>
        /// Returns true on its only return path, and any exception propagates to the caller. The
        /// find table must be ensured before codes are added, because new rows point to it. A null
        /// Procedures list throws.
        /// </summary>
        public bool ReconcileCodes(ObjectContext objectContext, CdsmProcedures incomingProcedures)
        {
            // check cdsm find table exists
            CheckFindTableExists(objectContext);

            // get existing codes
            var existingCodes = GetExistingCodes(objectContext);
            // Both sides are materialised as lists so that Exists can be used and each side is
            // read only once.
            List<ListUserDefinedData> existingCodeList = existingCodes.ToList();
            List<CdsmProcedures.CdsmLabProcedure> incomingCodeList = incomingProcedures.Procedures.ToList();

            // determine codes to add and remove
            var codesToAdd = incomingProcedures.Procedures.Where(x => !existingCodeList.Exists(y => y.ExternalID.ToUpper() == x.Code.ToUpper())).ToList();
            // This query is lazy and runs when RemoveCodes iterates it, after AddCodes has run; it
            // reads the already-built existingCodeList, so new rows are never removed. For
            // example, existing A1 and B2 with incoming a1 and C3 adds C3 and removes B2.
            var codesToRemove = existingCodeList.Where(x => !incomingCodeList.Exists(y => y.Code.ToUpper() == x.ExternalID.ToUpper()));

            // The full incoming list is passed so that AddCodes can collect every display name
            // given for a code.
            AddCodes(objectContext, codesToAdd, incomingCodeList);
            RemoveCodes(objectContext, codesToRemove);

            return true;
        }

        /// <summary>
        /// Creates exactly one row per distinct uppercased code, however many incoming entries
        /// share that code.
        /// </summary>
        public void AddCodes(ObjectContext objectContext, List<CdsmProcedures.CdsmLabProcedure> codesToAdd, List<CdsmProcedures.CdsmLabProcedure> incomingProcedures)
        {
            // get distinct codes so that new record with all aliases is created
            var distinctNewCodes = codesToAdd.Select(x => x.Code.ToUpper()).Distinct();

            // create new records for distinct new codes
            foreach (var newCode in distinctNewCodes)
            {
                // get alias (display name) for new code
                // Codes are compared ignoring case, so "a1" and "A1" add their display names to one record.
                var matches = incomingProcedures.FindAll(x => x.Code.ToUpper() == newCode);
                // Notes stays empty only when a code has no match in incomingProcedures, which
                // cannot happen when ReconcileCodes is the caller.
                string aliases = "";
                if (matches.Count > 0)
                {
                    // For example, "A1" with "Chest X-ray" and "a1" with "CXR" give the Notes
                    // "Chest X-ray" and "CXR" separated by Environment.NewLine.
                    aliases = string.Join(Environment.NewLine, matches.Select(x => x.DisplayName));
                }

                // create new code
                var newItem = objectContext.CreateObject<ListUserDefinedData>();
                newItem.FindTableUid = AucCdsmFindTableUid;
                // ExternalID and Name both hold the uppercased code, which is what ReconcileCodes
                // compares against on the next run.
                newItem.ExternalID = newCode.ToUpper();
                newItem.Name = newCode.ToUpper();
                newItem.UserDefined = 0;
                newItem.Notes = aliases;
            }
        }

        /// <summary>
        /// Calls Delete on each row in turn.
        /// </summary>
        public void RemoveCodes(ObjectContext objectContext, IEnumerable<ListUserDefinedData> codesToRemove)
        {
            foreach (var code in codesToRemove)
            {
                code.Delete();
            }
        }

        public IEntityObjectList<ListUserDefinedData> GetExistingCodes(ObjectContext objectContext)
        {
            ListUserDefinedDataFactory factory = new ListUserDefinedDataFactory(objectContext);
            // Returns every row tagged with the CDSM find table Uid; ReconcileCodes treats this
            // set as the current code list.
            IEntityObjectList<ListUserDefinedData> visibleCodes = factory.Find("FindTableUid = {0}", AucCdsmFindTableUid);

            return visibleCodes;
        }

        /// <summary>
        /// Does nothing if a find table with the fixed Uid already exists, so settings on an
        /// existing table are never overwritten.
        /// </summary>
        public void CheckFindTableExists(ObjectContext objectContext)
        {
            ListFindTable aucCdsmFindTable = objectContext.GetObjectFromTable<ListFindTable>(AucCdsmFindTableUid);

            if (aucCdsmFindTable != null)
            {
                // exists
                return;
            }

            // Created under the fixed Uid so that later lookups and the code rows all resolve to
            // this table.
            ListFindTable newFindTable = objectContext.CreateObject<ListFindTable>(AucCdsmFindTableUid);

            newFindTable.Name = "AUC CDSM Codes";
            newFindTable.SecurityGroupUid = new Guid("10101010-0000-0000-0000-000000000099");
            newFindTable.Id = "AucCdsmCodes";
            newFindTable.ShowInListEditor = true;
            newFindTable.LoadPriority = 10;
            newFindTable.Prepopulate = ListFindTable.Prepopulates.PrepopulateOnChange;
            newFindTable.HasSecurity = false;
            newFindTable.AllowMaintenance = false;
            newFindTable.AllowNew = false;
            newFindTable.AllowDelete = ListFindTable.AllowDeletes.NoDeleting;
            newFindTable.AllowImport = false;
            newFindTable.AllowHide = false;
            newFindTable.LimitMaintenanceOnNonUserDefined = true;
            newFindTable.ExternalIdWildcard = true;
            newFindTable.BeginningWildcard = false;
            newFindTable.SizableFindDialog = false;
            newFindTable.BusinessObjectRequired = true;
            newFindTable.CustomDBAccessClassName = "cyviRix.Prm.Client.UI.PrmGeneralControls.Find.UserDefinedDataFindDBAccess";
            newFindTable.FindControlClass = "cyviRix.Prm.Client.UI.PrmGeneralControls.Find.ControlFindUserDefinedData";
            newFindTable.EditFormType = "cyviRix.Prm.Client.UI.PrmGeneralControls.Edit.ControlUserDefinedData";
            newFindTable.BusinessObject = "ListUserDefinedData";         // This is the BusinessObject name.
            newFindTable.MaxRows = -1;                      // Limit the number of rows that will be returned.
            // Defines six columns with ExternalID, Name and Notes visible, sorted first by
            // DisplayOrder and then by Name according to the sortorder attributes.
            newFindTable.Columns = @"<FindColumn name=""UserDefinedDataUid"" index=""guid"" visible=""false"" />" +
                                   @"<FindColumn name=""ExternalID"" caption=""ID"" index=""externalid"" visible=""true"" width=""50"" />" +
                                   @"<FindColumn name=""Name"" caption=""Name"" index=""name"" sortorder=""2"" visible=""true"" width=""120"" />" +
                                   @"<FindColumn name=""Notes"" caption=""Notes"" visible=""true"" width=""250"" />" +
                                   @"<FindColumn name=""Inactive"" visible=""false"" index=""inactive"" />" +
                                   @"<FindColumn name=""DisplayOrder"" visible=""false"" sortorder=""1"" />";
            newFindTable.UserDefined = 0;
        }
    }
}
