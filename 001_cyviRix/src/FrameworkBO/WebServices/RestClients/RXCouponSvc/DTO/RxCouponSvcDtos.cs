/*
 * JSON shapes for the coupon service relay. RequestDTO is what RXCouponServiceRepository posts,
 * and OfferDTO is the parsed offer reply, with one slot per partner. When an offer call fails, the
 * repository returns a fresh OfferDTO with all three slots null.
 */
using System;
using System.Collections.Generic;

namespace FrameworkBO.WebServices.RestClients.RXCouponSvc.DTO
{
    #region OUTPUT
    public class OfferDTO
    {
        public OptimizeRXOffer optimizeRX { get; set; }
        public LDMOffer ldm { get; set; }
        public DocereeOffer doceree { get; set; }
    }

    public class OptimizeRXOffer
    {
        public string TransactionID { get; set; }
        public string Description { get; set; }
        public string BinNumber { get; set; }
        public string GroupNumber { get; set; }
        public string PCN { get; set; }
        public string PharmacyNotes { get; set; }
        public string PDFURL { get; set; }
        public string HTMLURL { get; set; }
    }

    public class LDMOffer
    {
        public string TransactionID { get; set; }
        /// <summary>
        /// One LDM transaction can carry several programs, each with its own BIN, group and PCN
        /// values.
        /// </summary>
        public List<LDMProgram> Program { get; set; }
    }

    public class LDMProgram
    {
        public string Description { get; set; }
        public string BinNumber { get; set; }
        public string GroupNumber { get; set; }
        public string ImageUrl { get; set; }
        public string PCN { get; set; }
        public string Image { get; set; }
        public string ProgramID { get; set; }
        public string ProgramType { get; set; }
        public string Type { get; set; }
    }

    public class DocereeOffer
    {
        public string creativeType { get; set; }
        public string sourceHTML { get; set; }
        public string impressionUrl { get; set; }
        public string distributionUrl { get; set; }
        public string errMessage { get; set; }
        public string bin { get; set; }
        public string memberID { get; set; }
        public string slotID { get; set; }
        public string group { get; set; }
        public string pcn { get; set; }
        public string programID { get; set; }
        public string guid { get; set; }
    }
    #endregion

    #region INPUT
    /// <summary>
    /// The repository overwrites environment and action on every request before serializing, so
    /// only DataExport carries caller data; Newtonsoft keeps the property names as written, so
    /// their mixed casing is what the service receives.
    /// </summary>
    public class RequestDTO
    {
        public string DataExport { get; set; }
        public string environment { get; set; }
        public string action { get; set; }
    }
    #endregion
}
