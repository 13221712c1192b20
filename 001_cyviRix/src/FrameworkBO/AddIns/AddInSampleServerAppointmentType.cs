/*
 * Narrows the appointment-type choices offered when an appointment's account has IsMain set to
 * true. GetList looks through its parameters for the first Appointment. If that appointment's
 * Account has IsMain set to true, it replaces the caller's list by reference with only the entries
 * whose ExternalID is one of three fixed values. Otherwise the list is left as it was.
 * GetAppointmentTypeIDs returns the same three IDs for a main account and null for any other
 * account.
 */
using System;
using ApplicationServer.Interfaces;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.AddIns
{
    public class AddInSampleServerAppointmentType : IAddInFind
    {
        #region Implementation of IAddInFind

        public void GetList(ref IEntityObjectList selectedList, ListAddIn addIn, ObjectContext objectContext, FetchSpecification fs, params object[] parms)
        {
            Appointment appointment = null;
            foreach(object parm in parms)
            {
                appointment = parm as Appointment;
                if(appointment != null)
                    break;
            }
            if(appointment != null && appointment.Account != null && appointment.Account.IsMain == true)
            {
                // Filter only New Patient, FU, and OV appts
                DynamicQualifier qry = new DynamicQualifier();
                qry.AppendInCondition("ExternalID", new object[] {"fu", "np", "ov"});
                IEntityObjectList<ListAppointmentType> filteredSelectedList = ObjectContext.EntityMapFactory.CreateEntityList<ListAppointmentType>();
                // The matches are written into filteredSelectedList. Reassigning the ref parameter
                // on the next line is what hands the narrowed list back to the caller.
                selectedList.Find(filteredSelectedList, qry.QualifierFormat, qry.Parameters);
                selectedList = filteredSelectedList;
            }
        }

        public string[] GetAppointmentTypeIDs(ObjectContext objectContext, Appointment appointment, Guid addInUid)
        {
            ListAddIn addin = objectContext.GetObjectFromTable<ListAddIn>(addInUid, ObjectContext.LoadRules.Refresh);
            Patient patient = appointment.Patient;
            Account account = appointment.Account;
            if(account.IsMain == true)
            {
                return new[] { "fu", "np", "ov" };
            }
            return null;
        }

        #endregion
    }
}
