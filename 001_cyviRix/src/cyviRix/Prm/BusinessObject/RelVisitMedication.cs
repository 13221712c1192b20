using System;
using Neo.Core;
using Neo.Framework;
using System.Globalization;
using System.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class RelVisitMedication : RelVisitMedicationBase
    {
        public void SetStatus(Statuss status, string statusMessage)
        {
            Status = status;
            StatusMessage = statusMessage;
        }

        public bool IsAdministered()
        {
            return Status == Statuss.Administered || (MedicationSIG != null && MedicationSIG.IsAdministered);
        }

        /// <summary>Whether the quantity is a number above zero (or zero too, with <paramref name="allowZero"/>).</summary>
        public static bool isQuantityNumeric(string quantity, bool allowZero)
        {
            decimal value;
            return decimal.TryParse(quantity, NumberStyles.Number, CultureInfo.InvariantCulture, out value) && (allowZero ? value >= 0 : value > 0);
        }

        /// <summary>A new visit medication in the same context with this one's values (but its key).</summary>
        public RelVisitMedication Clone()
        {
            return EntityCopy.Clone(this, Context, null);
        }

        /// <summary>Removes the inactive diagnoses of the medication.</summary>
        public void RemoveInactiveDx()
        {
            if (MedicationSIG == null)
                return;
            foreach (RelMedicationDiagnosis diagnosis in MedicationSIG.RelMedicationDiagnosisMedicationSIG.Where(d => d.Inactive).ToList())
                diagnosis.Delete();
        }

        /// <summary>Removes the inactive problems of the medication.</summary>
        public void RemoveInactivePatientProblem()
        {
            if (MedicationSIG == null)
                return;
            foreach (RelMedicationProblem problem in MedicationSIG.RelMedicationProblemMedicationSIG.Where(p => p.Inactive).ToList())
                problem.Delete();
        }
    }

    public class RelVisitMedicationFactory : ObjectFactory<RelVisitMedication>
    {
        public RelVisitMedicationFactory(ObjectContext context) : base(context) { }
    }
}
