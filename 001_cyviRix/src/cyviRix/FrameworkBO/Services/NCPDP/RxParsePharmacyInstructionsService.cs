/*
 * Finds, removes and extracts two kinds of text embedded in free-text pharmacy instructions:
 * benefit details (coupon, savings card, BIN/PCN/group identifiers) and diagnosis details (ICD
 * codes and condition words). Each kind has a cheap presence test and a heavier extraction step.
 * The presence test counts how many separate trigger patterns occur, and two or more means
 * present. The extraction step uses a large regex built once from start, spacer and coding phrase
 * lists. The error checks add a product parameter lookup through the caller's ObjectContext, and
 * the extract methods return a tuple of the stripped text and the removed pieces.
 */
namespace cyviRix.FrameworkBO.Services.NCPDP
{
    using Neo.Core;
    using Prm.BusinessObject;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class RxParsePharmacyInstructionsService : IRxParsePharmacyInstructionsService
    {
        /// <summary>
        /// Phrases that may open a benefit span; they are joined with "|" into the first group of
        /// _regexBenefit, so a span cannot begin anywhere else.
        /// </summary>
        private class BenefitStart
        {
            public BenefitStart()
            {
            }

            public static List<string> Phrases = new List<string>
            {
                @"\b(Rx|SAV)?(BIN|PCN|GRP|BIN)[ :#\-]+[0-9A-Z]*",
                @"\b(RxBIN|Rx GRP)([0-9][0-9A-Z]*)",
                @"\b(Attn)*RPh[ :#]*",
                @"Saving apply/adjudicate",
                @"SAVINGS FOR NON-COVERED DRUGS",
                @"SAVINGS FOR UNINSURED PATIENTS",
                @"APPLY PATIENT SAVINGS PROGRAM",
                @"IMPORTANT- APPLY PATIENT SAVINGS PROGRAM",
                @"PAY NO MORE \$[0-9]+ COUPON",
                @"If Uninsured Apply Discount ID:Patient [0-9]+ Digit Phone",
                @"Co-Pay Assistance",
                @"Co-Pay Card info",
                @"(Brand |Please run )?Co[\-]?pay Card",
                @"MFR COPAY",
                @"\bSavings",
                @"APPLY COUPON",
                @"APPLY PATIENT SAVINGS",
                @"ATTN PHARMACY[ :#]*",
                @"Rebate Code",
                @"(PLEASE )?(USE )?(provide the following )?GOOD[ ]?RX[ :#]*",
                @"SimpleSaveRx",
                @"Ciprodex (coupon|rebate)",
                @"(PLEASE )?(USE )?Coupon code",
                @"If not covered by insurance",
                @"Submit as primary insurance to SingleCare adjudicator",
                @"Please apply savings card benefit to patient's prescription",
                @"Please apply savings card",
                @"Please apply the following coupon",
                @"Please process coupon below",
                @"Please use the following coupon",
                @"Please Use Card[ :#]+[0-9A-Z]*",
                @"Process with the following coupon[ :#]+",
            };
        }
        /// <summary>
        /// Single-character entries concatenated with no separator into regex character classes, so
        /// each must be valid inside [...]; that is why +, *, (, [, ) and - are escaped.
        /// </summary>
        private class BenefitSpacer
        {
            public BenefitSpacer()
            {
            }

            /// <summary>
            /// Zero or more of these may come before a coding phrase inside a span.
            /// </summary>
            public static List<string> PhrasesLeading = new List<string>
            {
                " ",
                ".",
                ",",
                ":",
                @"/",
                "=",
                "#",
                @"\+",
                @"\*",
                @"\(",
                @"\[",
                "_",
                @"\-",
            };
            /// <summary>
            /// At least one of these, or end of string, must close each repetition of the span;
            /// unlike the leading set it also accepts ";" and "|".
            /// </summary>
            public static List<string> PhrasesTrailing = new List<string>
            {
                " ",
                ".",
                ",",
                ":",
                ";",
                @"/",
                "|",
                "=",
                "#",
                @"\+",
                @"\*",
                @"\)",
                @"\]",
                "_",
                @"\-",
            };
        }
        /// <summary>
        /// Tokens allowed to follow a start phrase, such as labelled identifiers, dollar amounts,
        /// phone numbers and filler words like AND, IS and Thanks, so a whole run of benefit text
        /// is swallowed into one span.
        /// </summary>
        private class BenefitCoding
        {
            public BenefitCoding()
            {
            }

            /// <summary>
            /// A label followed by optional punctuation and an optional value of digits, letters,
            /// slashes or parentheses; with IgnoreCase the value class also takes lowercase
            /// letters.
            /// </summary>
            public static List<string> Phrases = new List<string>
            {
                @"(Rx[ ]?)?(BIN|PCN|Group|GROP|GRP|GR|GP|Member ID|Member|Memb|MID|MBR ID|MEMID|ID NO|ID|issuer|FOR NONBIN|EXPIRATION|EXPIRATION Date|EXP Date|EXP|Person Code|Cardholder ID)[ :#;\-\.\""]*[0-9A-Z/\(\)]*",
                @"(for )?Ques(tion)?s?[ :#]+[0-9A-Z\.\-]+",
                @"THIS IS NOT INSURANCE",
                @"SUBMIT AS PRIMARY INSURANCE TO SINGLECARE ADJUDICATOR",
                @"Process claim through MedImpact",
                @"Saving apply/adjudicate",
                @"( FOR [0-9]+ RXS)* , MAX \$[0-9]+ PER [0-9]+ DAY SUPPLY",
                @"(Coupon For |For |pay as little as |MAX BENEFIT |PT PAYS )?\$[0-9\.]+",
                @"[0-9]+ MOS FREE",
                @"GOODRX[ :#]*",
                @"SimpleSaveRx",
                @"Coupon",
                @"Card",
                @"Price",
                @"DISCOUNT SAVINGS CARD",
                @"code if not covered",
                @"No Expiration",
                @"AND",
                @"IS",
                @"Thanks",
                @"Thank You",
                @"1-[0-9][0-9][0-9]-[0-9][0-9][0-9]-[0-9][0-9][0-9][0-9]"
            };
        }

        /// <summary>
        /// Complete benefit blocks written as escaped literals with optional surrounding brackets;
        /// a block is removed only when the text matches it exactly, ignoring case.
        /// </summary>
        private static List<string> AutoScrubBenefitPhrases = new List<string>
        {
            @"(\[)?\bSAVINGS FOR NON\-COVERED DRUGS \-\- BIN:003585, PCN: ASPROD1, Group: XXXXX, ID# XXXXXXX, Questions: 1\-877\-489\-6402\. THIS IS NOT INSURANCE.(\])?",
            @"(\[)?\bSAVINGS FOR UNINSURED PATIENTS \-\- BIN:003585, PCN: ASPROD1, Group: AME08, ID# AP54457, Process claim through MedImpact, for questions: 1\-877\-489\-6402\. THIS IS NOT INSURANCE.(\])?",
            @"(\[)?\bSAVINGS FOR UNINSURED PATIENTS \-\- BIN:003585, PCN: ASPROD1, Group: 45003962, ID# AP54457, Process claim through MedImpact, for questions: 1\-877\-489\-6402\. THIS IS NOT INSURANCE.(\])?",
        };

        /// <summary>
        /// Each entry is tested as its own regex and counts at most once, however often it occurs.
        /// "BIN[^A-Z]" needs a following non-letter, so "BINDER" or a BIN at the very end does not
        /// count. The other entries have no word boundaries and can match inside longer words.
        /// </summary>
        private static List<string> BenefitTriggerPhrases = new List<string>
        {
            "BIN[^A-Z]",
            "PCN",
            "GRP",
            "Group",
            "Coupon",
        };

        /// <summary>
        /// Counted the same way as the benefit triggers. E10/E11 and J44/J45 are separate entries,
        /// so two codes of different families can reach the threshold with no label at all.
        /// </summary>
        private static List<string> DxTriggerPhrases = new List<string>
        {
            "ICD",
            "Dx",
            "Diagnosis",
            "E10",
            "E11",
            @"250\.[0-9]{2,3}",
            "J44",
            "J45"
        };

        /// <summary>
        /// Shape: an optional "[" and one or more start phrases, then one or more repetitions of
        /// leading spacers, coding phrases and a trailing spacer run or end of string. Leading and
        /// coding are optional, so each repetition must consume at least one trailing character
        /// unless it is at the end. It is static and compiled, so it is built once per process.
        /// </summary>
        private static Regex _regexBenefit = new Regex(
            "[\\[]?(" +
            BenefitStart.Phrases.Aggregate((a, b) => a + "|" + b) + ")+([" +
            BenefitSpacer.PhrasesLeading.Aggregate((a, b) => a + b) + "]*(" +
            BenefitCoding.Phrases.Aggregate((a, b) => a + "|" + b) + ")*([" +
            BenefitSpacer.PhrasesTrailing.Aggregate((a, b) => a + b) + "]+|$))+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Openers for a diagnosis span: an ICD label, Dx, Diagnosis/Diagnoses, or a dotted E/G/J/V
        /// code; each also absorbs any non-space characters that follow it.
        /// </summary>
        private class DxStart
        {
            public DxStart()
            {
            }

            public static List<string> Phrases = new List<string>
            {
                @"ICD[ -]*(9|10|CODE)?[^ ]*",
                @"Dx[^ ]*",
                @"Diagnos[ie]s[^ ]*",
                @"[EGJV]\d{2,3}\.\d{1,3}\b[^ ]*",
            };
        }
        /// <summary>
        /// Same role and escaping as BenefitSpacer, but the trailing set lacks "|", so a pipe ends
        /// a diagnosis span.
        /// </summary>
        private class DxSpacer
        {
            public DxSpacer()
            {
            }

            public static List<string> PhrasesLeading = new List<string>
            {
                " ",
                ".",
                ",",
                ":",
                @"/",
                "=",
                "#",
                @"\+",
                @"\*",
                @"\(",
                @"\[",
                "_",
                @"\-",
            };
            public static List<string> PhrasesTrailing = new List<string>
            {
                " ",
                ".",
                ",",
                ":",
                ";",
                @"/",
                "=",
                "#",
                @"\+",
                @"\*",
                @"\)",
                @"\]",
                "_",
                @"\-",
            };
        }
        /// <summary>
        /// The first code pattern allows an optional letter but requires a "." or "-" separator;
        /// the second requires the letter but makes the separator and digits optional. Short words
        /// such as "is", "and" and "DM" have no word boundary and are only kept when a trailing
        /// spacer or end of string follows.
        /// </summary>
        private class DxCoding
        {
            public DxCoding()
            {
            }

            public static List<string> Phrases = new List<string>
            {
                @"[CEFIJMNRVZ]?\d{2,3}[.-]\d{1,4}",
                @"[CEFIJMNRVZ]\d{2,3}[.-]?\d{0,4}",
                @"Dx",
                @"Code[ -]*(9|10)*",
                @"ICD[ -]*(9|10)*",
                @"DMII",
                @"IDDM",
                @"T2DM",
                @"DM",
                @"NIDDM",
                @"constipation",
                @"type ([12]|[i]{1,2})",
                @"copd",
                @"diabetes",
                @"with hyperglycemia",
                @"hyperglycemia",
                @"mellitus",
                @"without",
                @"complications",
                @"complication",
                @"chronic obstructive",
                @"pulmonary disease",
                @"muscle spasm",
                @"asthma",
                @"moderate",
                @"persistent",
                @"exacerbation",
                @"uncontrolled",
                @"acute",
                @"shortness of breath",
                @"cough",
                @"strep",
                @"exempt",
                @"unspecified",
                @"is",
                @"and",
                @"&",
            };
        }

        /// <summary>
        /// Built the same way as _regexBenefit except that it has no optional leading "[".
        /// </summary>
        private static Regex _regexDx = new Regex(
            "(" +
            DxStart.Phrases.Aggregate((a, b) => a + "|" + b) + ")+([" +
            DxSpacer.PhrasesLeading.Aggregate((a, b) => a + b) + "]*(" +
            DxCoding.Phrases.Aggregate((a, b) => a + "|" + b) + ")*([" +
            DxSpacer.PhrasesTrailing.Aggregate((a, b) => a + b) + "]+|$))+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// A new, uncompiled regex is built from the scrub phrases on every call. Text with no
        /// match is returned unchanged and untrimmed; Trim runs only after a removal. Null or empty
        /// input is returned as is.
        /// </summary>
        public string AutoScrubBenefitInPharmacyInstructions(string instructions)
        {
            if (string.IsNullOrEmpty(instructions))
                return instructions;

            Regex scrubBenefitRegex = new Regex(
                @"(" +
                AutoScrubBenefitPhrases.Aggregate((a, b) => a + "|" + b) + ")+",
                RegexOptions.IgnoreCase);

            MatchCollection match = scrubBenefitRegex.Matches(instructions);
            if (match.Count <= 0)
                return instructions;

            return scrubBenefitRegex.Replace(instructions, "").Trim();
        }

        /// <summary>
        /// The parameter is looked up only after the trigger test passes. A missing parameter or
        /// one with no value gives false, which is the reverse of the diagnosis check below.
        /// </summary>
        public bool IsErrorBenefitInPharmacyInstructions(ObjectContext objectContext, string instructions)
        {
            if (!IsBenefitInPharmacyInstructions(instructions))
                return false;

            ListProductParameter productParameter = new ListProductParameterFactory(objectContext).FindObject(
                SystemGuid.eRxErrorBenefitInPharmacyInstructionsUid);
            if (productParameter == null)
                return false;

            if (!productParameter.BoolValueNull.HasValue)
                return false;

            return productParameter.BoolValue;
        }

        /// <summary>
        /// Counts distinct trigger patterns, not occurrences. For example, "BIN 1 BIN 2" matches
        /// only "BIN[^A-Z]", giving 1 and false, while "BIN: x PCN: y" also matches "PCN", giving 2
        /// and true. A new Regex is built for each pattern on each call.
        /// </summary>
        public bool IsBenefitInPharmacyInstructions(string instructions)
        {
            if (string.IsNullOrEmpty(instructions))
                return false;

            int matchCount = 0;
            foreach (string trigger in BenefitTriggerPhrases)
            {
                Regex testForTrigger = new Regex(trigger, RegexOptions.IgnoreCase);
                MatchCollection match = testForTrigger.Matches(instructions);
                if (match.Count > 0)
                {
                    matchCount++;
                }
            }

            return matchCount >= 2;
        }

        /// <summary>
        /// When the parameter is missing or has no value this returns true, so a positive diagnosis
        /// test counts as an error unless the parameter is set to false.
        /// </summary>
        public bool IsErrorDxInPharmacyInstructions(ObjectContext objectContext, string instructions)
        {
            if (!IsDxInPharmacyInstructions(instructions))
                return false;

            ListProductParameter productParameter = new ListProductParameterFactory(objectContext).FindObject(
                SystemGuid.eRxErrorDxInPharmacyInstructionsUid);
            if (productParameter == null)
                return true;

            if (!productParameter.BoolValueNull.HasValue)
                return true;

            return productParameter.BoolValue;
        }

        /// <summary>
        /// For example, "Dx: E11.9" matches "Dx" and "E11", giving 2 and true, while "Diagnosis:
        /// asthma" matches only "Diagnosis", giving 1 and false.
        /// </summary>
        public bool IsDxInPharmacyInstructions(string instructions)
        {
            if (string.IsNullOrEmpty(instructions))
                return false;

            int matchCount = 0;
            foreach (string trigger in DxTriggerPhrases)
            {
                Regex testForTrigger = new Regex(trigger, RegexOptions.IgnoreCase);
                MatchCollection match = testForTrigger.Matches(instructions);
                if (match.Count > 0)
                {
                    matchCount++;
                }
            }

            return matchCount >= 2;
        }

        /// <summary>
        /// Returns (stripped instructions, extracted pieces joined with " | "). When nothing
        /// matches, or the input is null or empty, the input comes back unchanged with a null
        /// second item, which callers can use to tell that nothing was found.
        /// </summary>
        public Tuple<string, string> ExtractBenefitInPharmacyInstructions(string instructions)
        {
            List<string> extractedStrings = new List<string>();

            if (string.IsNullOrEmpty(instructions))
                return new Tuple<string, string>(instructions, null);

            // Matches are found left to right without overlap. For example, "Take daily. BIN:
            // 123456" yields one match, "BIN: 123456", whose start phrase takes the label and
            // digits and whose group ends at end of string.
            MatchCollection match = _regexBenefit.Matches(instructions);

            foreach (var m in match)
            {
                extractedStrings.Add(m.ToString().Trim());
            }

            if (extractedStrings.Count == 0)
                return new Tuple<string, string>(instructions, null);

            // Replace on the same input finds the same spans as Matches above. Only TrimEnd is
            // applied, so leading spaces and gaps left inside the text remain; the example above
            // becomes "Take daily.".
            string strippedInstructions = _regexBenefit.Replace(instructions, "").TrimEnd();

            return new Tuple<string, string>(strippedInstructions, string.Join(" | ", extractedStrings.ToArray()).TrimEnd());
        }

        /// <summary>
        /// Works like ExtractBenefitInPharmacyInstructions but with _regexDx. For example, "Take
        /// daily. Dx: E11.9" gives "Take daily." and "Dx: E11.9": "Dx[^ ]*" takes "Dx:", a leading
        /// space is skipped, the first code pattern takes "E11.9", and end of string closes the
        /// span.
        /// </summary>
        public Tuple<string, string> ExtractDxInPharmacyInstructions(string instructions)
        {
            List<string> extractedStrings = new List<string>();

            if (string.IsNullOrEmpty(instructions))
                return new Tuple<string, string>(instructions, null);

            MatchCollection match = _regexDx.Matches(instructions);

            foreach (var m in match)
            {
                extractedStrings.Add(m.ToString().Trim());
            }

            if (extractedStrings.Count == 0)
                return new Tuple<string, string>(instructions, null);

            string strippedInstructions = _regexDx.Replace(instructions, "").TrimEnd();

            return new Tuple<string, string>(strippedInstructions, string.Join(" | ", extractedStrings.ToArray()).TrimEnd());
        }
    }
}
