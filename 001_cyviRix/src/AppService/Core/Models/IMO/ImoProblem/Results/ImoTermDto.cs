/*
 * Models one term search hit with a primary diagnosis and a list of secondary diagnoses, each an
 * ImoDiagnosisDto that holds code sets and lexical codes. Both classes offer an empty constructor
 * and a full one that assigns every member in a single call.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoTermDto
    {
        /// <summary>
        /// Nested inside ImoTermDto, so code outside this class names it
        /// ImoTermDto.ImoDiagnosisDto.
        /// </summary>
        public class ImoDiagnosisDto
        {
            /// <summary>
            /// Leaves the strings and Icd10Rafs null and NonSpecificCodeFlag false.
            /// </summary>
            public ImoDiagnosisDto() { }

            /// <summary>
            /// Parameters follow this order rather than the alphabetical order of the properties,
            /// so positional callers must match it: for example, the third argument becomes
            /// Icd9Code, not Dsm.
            /// </summary>
            public ImoDiagnosisDto(string icd10Code, string description, string icd9Code, string icd10Description,
                List<string> icd10Rafs, string icd10HccModelCat, string dsm, string lexCode, bool? nonSpecificCodeFlag,
                string snomedCode, string primaryLexicalCode, string primaryLexicalDescription, string parentLexicalCode)
            {
                Icd10Code = icd10Code;
                Description = description;
                Icd9Code = icd9Code;
                Icd10Description = icd10Description;
                // Stores the caller's list itself rather than a copy, so later edits to that list
                // show here too.
                Icd10Rafs = icd10Rafs;
                Icd10HccModelCat = icd10HccModelCat;
                Dsm = dsm;
                LexCode = lexCode;
                // The parameter is nullable but the property is not, so null maps to false, while
                // true and false pass through unchanged.
                NonSpecificCodeFlag = nonSpecificCodeFlag ?? false;
                SnomedCode = snomedCode;
                PrimaryLexicalCode = primaryLexicalCode;
                PrimaryLexicalDescription = primaryLexicalDescription;
                ParentLexicalCode = parentLexicalCode;
            }

            public string Description { get; set; }
            public string Dsm { get; set; }
            public string Icd10Code { get; set; }
            public string Icd10Description { get; set; }
            public string Icd10HccModelCat { get; set; }
            public List<string> Icd10Rafs { get; set; }
            public string Icd9Code { get; set; }
            public string LexCode { get; set; }
            public bool NonSpecificCodeFlag { get; set; }
            public string ParentLexicalCode { get; set; }
            public string PrimaryLexicalCode { get; set; }
            public string PrimaryLexicalDescription { get; set; }
            public string SnomedCode { get; set; }
        }

        public ImoTermDto() { }

        /// <summary>
        /// Takes plain bools, so unlike the diagnosis constructor no null handling is needed; the
        /// term and its primary diagnosis each keep their own SnomedCode and NonSpecificCodeFlag,
        /// and this constructor does not make them agree.
        /// </summary>
        public ImoTermDto(string code, string lexicalCode, ImoDiagnosisDto primaryDiagnosis, string snomedCode,
            List<ImoDiagnosisDto> secondaryDiagnoses, bool postCoordinationLexFlag, bool nonSpecificCodeFlag)
        {
            Code = code;
            LexicalCode = lexicalCode;
            PrimaryDiagnosis = primaryDiagnosis;
            SnomedCode = snomedCode;
            // Keeps the caller's list reference as given, so a null argument leaves
            // SecondaryDiagnoses null.
            SecondaryDiagnoses = secondaryDiagnoses;
            PostCoordinationLexFlag = postCoordinationLexFlag;
            NonSpecificCodeFlag = nonSpecificCodeFlag;
        }

        public string Code { get; set; }
        public string LexicalCode { get; set; }
        public ImoDiagnosisDto PrimaryDiagnosis { get; set; }
        public string SnomedCode { get; set; }
        public List<ImoDiagnosisDto> SecondaryDiagnoses { get; set; }
        public bool PostCoordinationLexFlag { get; set; }
        public bool NonSpecificCodeFlag { get; set; }
    }
}
