/*
 * Splits patients into batches by catalog code, with each batch holding at most the configured
 * size. One open batch per code sits in a dictionary; when it is full, it moves to the output list
 * and a new open batch starts. At the end, all open batches move over. Example with size 2 and
 * codes A, A, B, A: the output is [A1, A2] first, then the open B and A batches in dictionary
 * order.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System.Linq;
using System;

namespace FrameworkBO.Util.DiagnosisOne
{
    class PatientBatchFactory
    {
        private readonly List<PatientBatch> batches;
        private readonly Dictionary<string, PatientBatch> inprogessPatientBatches;
        /// <summary>
        /// Set by each Create call from the product parameter.
        /// </summary>
        private int maxBatchSize;

        public PatientBatchFactory()
        {
            batches = new List<PatientBatch>();
            inprogessPatientBatches = new Dictionary<string, PatientBatch>();
        }

        public List<PatientBatch> Create(ObjectContext objectContext, IEnumerable<CDSPatient> cdsPatients)
        {
            maxBatchSize = GetMaxBatchSize(objectContext);

            foreach (CDSPatient cdsPatient in cdsPatients)
            { 
                // Patients without a patient Guid are dropped and never reach a batch.
                if (cdsPatient.PatientUid != Guid.Empty)
                    AddPatientToInprogessBatch(cdsPatient);
            }

            MoveRemainingInprogessPatientBatchesToBatches();
            
            // batches is an instance field, so a second Create on the same factory also returns
            // the earlier batches.
            return batches;
        }

        private static int GetMaxBatchSize(ObjectContext objectContext)
        {
            ListProductParameterFactory listProductParameterFactory = new ListProductParameterFactory(objectContext);
            
            ListProductParameter listProductParameter = listProductParameterFactory.FindObject(SystemGuid.ProductParameterDiagnosisOneMaxBatchSize);
            if (listProductParameter != null)
                return listProductParameter.IntegerValue;
            
            // Default size used when the parameter is missing.
            return 20;
        }

        private void AddPatientToInprogessBatch(CDSPatient cdsPatient)
        {
            PatientBatch patientBatch;
            // A null catalog code makes TryGetValue throw ArgumentNullException.
            if (inprogessPatientBatches.TryGetValue(cdsPatient.CatalogCode, out patientBatch))
            {
                // With a size of zero or less, this test always fails, so every batch ends up with
                // one patient.
                if (patientBatch.BatchPatients.Count < maxBatchSize)
                    patientBatch.BatchPatients.Add(CreateBatchPatient(cdsPatient));
                else
                {
                    MovePatientBatchToBatches(patientBatch);                   
                    AddNewPatientBatchToInprogressBatches(cdsPatient);
                }
            }
            else
                AddNewPatientBatchToInprogressBatches(cdsPatient);
        }
        private void AddNewPatientBatchToInprogressBatches(CDSPatient cdsPatient)
        {
            PatientBatch newPatientBatch = new PatientBatch(cdsPatient.CatalogCode);
            newPatientBatch.BatchPatients.Add(CreateBatchPatient(cdsPatient));
            inprogessPatientBatches.Add(cdsPatient.CatalogCode, newPatientBatch);
        }

        private PatientBatch.BatchPatient CreateBatchPatient(CDSPatient cdsPatient)
        {
            return new PatientBatch.BatchPatient { PatientUid = cdsPatient.PatientUid, VisitUid = cdsPatient.VisitUid };
        }

        private void MoveRemainingInprogessPatientBatchesToBatches()
        {
            // Keys are copied first because MovePatientBatchToBatches removes entries, and
            // changing the dictionary would break enumeration over its live key collection.
            List<string> keys = inprogessPatientBatches.Keys.ToList();

            foreach (string patientBatchKey in keys)
            {
                PatientBatch patientBatch = inprogessPatientBatches[patientBatchKey];
                
                if (patientBatch != null)
                    MovePatientBatchToBatches(patientBatch);
            }
        }

        private void MovePatientBatchToBatches(PatientBatch patientBatch)
        {
            inprogessPatientBatches.Remove(patientBatch.CatalogCode);
            batches.Add(patientBatch);
        }
    }
}
