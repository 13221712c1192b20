/*
 * Names each sig writer kind. With no explicit values, they are numbered 0 to 20 in declaration
 * order, so Normal is 12 and inserting a member shifts every later one.
 */
namespace AppService.Core.Models.Medication
{
    public enum SigWriterType
    {
        AddControlledSubstancesByLetter,
        CancelPrescriptionByLetter,
        ChangePrescription,
        ChangePrescriptionByLetter,
        DesktopEmrDiscontinue,
        DesktopEmrDrugHistory,
        DesktopEmrOtc,
        DesktopEmrPrescription,
        DesktopEmrUdsOtc,
        DesktopEmrUdsPrescription,
        EPrescribePrescription,
        Med,
        Normal,
        PrescriptionEntry,
        RxWriter,
        SampleEntry,
        WebPortalDesktopMedication,
        WebPortalExternalPrescriptions,
        WebPortalSimpleDiscontinue,
        WebPortalSimpleOtc,
        WebPortalSimplePrescription
    }
}
