/*
 * Loads the Visit for the given object id and walks its VisitCC items. Items with empty notes get
 * a note stamped with the current date and time. The first item that already had notes and is not
 * newly created is replaced by a new item with the same system and symptom fields, and the
 * original is deleted. Returns true whenever it finishes.
 */
using ApplicationServer.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;
using System;

namespace FrameworkBO.AddIns
{
    public class AddInSampleSave : IAddInSave
    {
        public bool Save(ListAddIn addIn, ObjectContext objectContext, ObjectId objectId)
        {
            //Place holder for a AddIn that needs to save information. (IE saving to a custom table.)
            Visit visit = objectContext.GetObjectFromTable<Visit>(objectId.PkValues, ObjectContext.LoadRules.MustExist);
            // Stays null unless some item already had notes and is not newly created; only the
            // first such item is kept.
            VisitCC visitCC = null;
            // Each item goes down at most one branch, so an item stamped in this loop is never
            // chosen as the replacement.
            foreach (VisitCC visitCCItem in visit.VisitCCVisit)
            {
                //Add Notes for testing:
                if (string.IsNullOrEmpty(visitCCItem.Notes))
                {
                    visitCCItem.Notes = "These are my notes " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                }
                //Used for the Create a new Visit Test:
                else if (!visitCCItem.IsCreated && visitCC == null)
                {
                    visitCC = visitCCItem;
                }
            }
            //For Testing Only:
            //Create a New Visit
            if (visitCC != null)
            {
                // Creates the copy through the owning Visit, passing the add-in name and the
                // original item's LastModifiedByUid.
                VisitCC newVisitCC = (VisitCC)visitCC.Visit.VisitItemCreate<VisitCC>("AddInSampleSave", visitCC.LastModifiedByUid);
                newVisitCC.CCSystemUid = visitCC.CCSystemUid;
                newVisitCC.CCSystemName = visitCC.CCSystemName;
                newVisitCC.CCSymptomUid = visitCC.CCSymptomUid;
                newVisitCC.CCSymptomName = visitCC.CCSymptomName;
                newVisitCC.RelCCSystemSymptomUid = visitCC.RelCCSystemSymptomUid;
                newVisitCC.Notes = "These is the new visit created by the Sample " + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                // The original is deleted only after all its fields have been copied to the new
                // item.
                visitCC.Delete();
            }
            return true;
        }
    }
}
