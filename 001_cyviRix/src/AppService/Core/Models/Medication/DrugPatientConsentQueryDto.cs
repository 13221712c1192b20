/*
 * A subset of DrugDto's fields under the same names for a consent query: IDs, name and type, DEA
 * class, strength, units, and the consent flag and template name.
 */
using System;

namespace AppService.Core.Models.Medication
{
    public class DrugPatientConsentQueryDto
    {
        public string Description { get; set; }
        public string DrugName { get; set; }
        public string DrugTypeDescription { get; set; }
        public string FederalDeaClassCode { get; set; }
        public int? GenericMedId { get; set; }
        /// <summary>
        /// MedId is non-nullable and reads 0 when unset, while GenericMedId and MnId may be null.
        /// </summary>
        public int MedId { get; set; }
        public int? MnId { get; set; }
        public string Ndc { get; set; }
        public bool RequiresConsent { get; set; }
        public string RxConsentFormattingTemplateName { get; set; }
        public string Strength { get; set; }
        public string StrengthUnits { get; set; }
        public Guid? UnitId { get; set; }
        public string UnitName { get; set; }
        public Guid? UnitOfMeasureId { get; set; }
    }
}
