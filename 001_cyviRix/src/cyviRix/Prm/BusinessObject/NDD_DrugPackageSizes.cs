using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A package size the drug database lists for a medication: the dosage, package and prescribable quantities and the dosage unit.
    /// A value the database leaves empty reads null in its ...Null property and 0 (false) in the plain one.
    /// </summary>
    public class NDD_DrugPackageSizes
    {
        public string DosageUnitOfMeasure { get; set; }
        public string PackageDescription { get; set; }
        public decimal? DosageQuantityNull { get; set; }
        public decimal? PackageQuantityNull { get; set; }
        public decimal? RxQuantityNull { get; set; }
        public Guid DosageUnitOfMeasureId { get; set; }
        public Guid RxUnitOfMeasureId { get; set; }

        /// <summary>The package sizes of the medication.</summary>
        public static List<NDD_DrugPackageSizes> GetPackageSizes(ObjectContext objectContext, int medId)
        {
            return DataAccessLayer.DrugScreening.Fetch<NDD_DrugPackageSizes>(objectContext, "NDD_DrugPackageSizes", "@MEDID", medId);
        }
    }
}
