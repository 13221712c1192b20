/*
 * Declares diagnosis hooks. Processing returns a bool and gives back a prompt and a replacement
 * DxDto through out parameters. Replacement takes a reason and an optional prompt, and drug
 * screening runs on a visit diagnosis.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDiagnosisAddIn
    {
        bool ProcessDiagnosis(DxDto dx, Guid patientUid, out string prompt, out DxDto replaceDx);
        bool ProcessDiagnosis(DxDto dx, Guid patientUid, out string prompt, out DxDto replaceDx, bool refreshHCC);
        DxReplacementResults ReplaceDiagnosis(ReplacementReason replacementReason, DxDto dx, string prompt=null);

        void PerformDrugScreening(VisitDiagnosis visitDx);
    }
}
