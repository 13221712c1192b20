/*
 * Holds one record of timing, identifiers and outcome flags as plain public fields with no
 * behavior; callers fill and read them directly, and nothing here validates them or links one to
 * another.
 */
using System;
namespace cyviRix.FrameworkBO.Util.Surescripts.PMBC
{
    public class PMBCMetrics
    {
        public DateTime VisitDate;
        public DateTime RequestStart;
        public DateTime ResponseEnd;
        public string MessageId;
        public bool Available;
        public bool Displayed;
        public string PatienteRxEligilityID;
        public string NDC;
        public string FormularyStatus;
        public bool PriorAuthorization;
        public string CoverageAlerts;
        public string NewRxID;
        public bool ePrescribed;
        /// <summary>
        /// Days supply, quantity and unit are kept as strings, so any parsing or number formatting
        /// falls to whoever sets or reads them.
        /// </summary>
        public string DaysSupply;
        public string Quantity;
        public string UOM;
        public string NCPDPDID;
        public bool ePA;
        public string ePAID;
        public string RequestID;
        public string NPI;
        public string PatientID;

    }
}
