/*
 * Holds the patients sent together under one catalog code. Each BatchPatient draws a new Guid
 * string as its batch id when constructed, and only that class can change it.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.DiagnosisOne
{
    class PatientBatch
    {
        public PatientBatch(string catalogCode)
        {
            CatalogCode = catalogCode;
            BatchPatients = new List<BatchPatient>();
        }

        public string CatalogCode { get; set; }

        public List<BatchPatient> BatchPatients { get; set; }

        public class BatchPatient
        {
            public BatchPatient()
            {
                BatchId = Guid.NewGuid().ToString();
            }

            public Guid VisitUid { get; set; }

            public Guid PatientUid { get; set; }

            public string BatchId { get; private set; }
        }
    }
}
