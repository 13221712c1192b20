/*
 * Describes one drug through identifiers, codes, strength, route, schedule and unit data, and is
 * referenced as the Drug property of both medication DTOs in this document. It has no behaviour;
 * callers fill and read the properties. Its two indicator properties use enum types nested in
 * ViewFindDispensable, so their allowed values come from that type.
 */
using cyviRix.Prm.BusinessObject;
using System;

namespace AppService.Core.Models.Surescripts.Medication
{
    public class DrugDto
    {
        public Guid DrugId { get; set; }

        public int MedId { get; set; }

        public string Name { get; set; }

        public int? ClassId { get; set; }

        public string Class { get; set; }

        public string Ndc { get; set; }

        public string DrugTypeDescription { get; set; }

        public bool IsFormularyAlternative { get; set; }

        public ViewFindDispensable.EPrescribeIndicatorEnum EPrescribeIndicator { get; set; }

        public ViewFindDispensable.AKAIndicatorEnum AKAIndicator { get; set; }

        public string RouteDescription { get; set; }

        public string Description { get; set; }

        public string Strength { get; set; }

        public string StrengthUnits { get; set; }

        public int? GcnSeqNo { get; set; }

        public int? Hicl { get; set; }

        public int Rmid { get; set; }

        public string FederalDeaClassCode { get; set; }

        public int? MnId { get; set; }

        public string RxNormCode { get; set; }

        public string RxNormQualifier { get; set; }

        /// <summary>
        /// UnitId and UnitOfMeasureId are nullable, so an absent unit stays null rather than
        /// Guid.Empty.
        /// </summary>
        public Guid? UnitId { get; set; }

        public string UnitName { get; set; }

        public Guid? UnitOfMeasureId { get; set; }
    }
}
