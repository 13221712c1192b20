/*
 * Holds a patient Guid, a visit Guid and a catalog code as a plain settable record; neither
 * constructor sets visitUid, so it stays Guid.Empty until it is assigned.
 */
using System;


namespace FrameworkBO.Util.DiagnosisOne
{
    public class CDSPatient
    {
        private string catalogCode;
        private Guid patientUid;
        private Guid visitUid;

        /// <summary>
        /// Leaves every field at its empty value: a null code and Guid.Empty ids.
        /// </summary>
        public CDSPatient()
        {
            this.catalogCode = null;
            this.patientUid = Guid.Empty;
        }

        public CDSPatient(Guid patientuid, string catalogcode)
        {
            this.patientUid = patientuid;
            this.catalogCode = catalogcode;
        }

        public string CatalogCode
        {
            get { return catalogCode; }
            set { catalogCode = value; }
        }
        public Guid PatientUid
        {
            get { return patientUid; }
            set { patientUid = value; }
        }
        public Guid VisitUid
        {
            get { return visitUid; }
            set { visitUid = value; }
        }
    }
}
