/*
 * Plain data carrier for a diagnosis, with no persistence of its own. It holds codes from two code
 * sets with a description, lexical and SNOMED CT identifiers, Hcc values and display flags.
 */
using System;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>A diagnosis as passed between the charting services and the client, whatever row it comes from.</summary>
    public class DxDto
    {
        public string Code9 { get; set; }
        public string Code10 { get; set; }
        public string CodeDescription { get; set; }
        public string DSMAxis { get; set; }
        /// <summary>
        /// Members ending in Null are nullable, so a value that was never supplied stays distinct
        /// from 0 or false.
        /// </summary>
        public bool? FollowUpFlagNull { get; set; }
        public decimal? HccCommunityFactorsNull { get; set; }
        public int? HccModelCatNull { get; set; }
        public long? LexicalCodeNull { get; set; }
        public long? ParentLexicalCodeNull { get; set; }
        public string PrimaryLexicalDescription { get; set; }
        public long? SnomedCTConceptIdNull { get; set; }
        public bool LifeLong { get; set; }
        public string Notes { get; set; }
        public Guid? PanelUid { get; set; }
        public bool Sort2Bottom { get; set; }
        public bool SetHcc { get; set; }
    }
}
