using System.Collections.Generic;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>The body of a pharmacy change request (RxChangeRequest).</summary>
    public class RxChangeRequest
    {
        /// <summary>NCPDP MessageRequestCode: G generic substitution, T therapeutic interchange, P prior authorization, S script clarification, D drug use evaluation, OS out of stock, U prescriber authorization.</summary>
        public string ChangeRequestType { get; set; }
        /// <summary>NCPDP MessageRequestSubCode values (the prescriber authorizations asked for).</summary>
        public List<string> MessageRequestSubCode { get; set; } = new List<string>();
        public string Note { get; set; }
        public RxPatient Patient { get; set; }
        public RxProvider Prescriber { get; set; }
        public RxProvider Supervisor { get; set; }
        public RxMedication MedicationPrescribed { get; set; }
        public RxMedication MedicationDispensed { get; set; }
        public RxMedication[] MedicationRequested { get; set; }

        public string GetChangeRequestType()
        {
            switch (ChangeRequestType)
            {
                case "G": return "Generic";
                case "T": return "Therapeutic";
                case "P": return "Prior Authorization";
                case "S": return "Script Clarification";
                case "D": return "Drug Use Evaluation";
                case "OS": return "Out Of Stock";
                case "U": return "Prescriber Authorization";
                default: return ChangeRequestType;
            }
        }

        public string GetChangeRequestNote() { return Note; }
    }
}
