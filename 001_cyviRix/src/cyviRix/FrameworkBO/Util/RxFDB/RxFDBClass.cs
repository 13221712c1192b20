/*
 * Turns the raw results of a lower-level drug screening into a DrugScreeningResults object and
 * renders that object as two parallel reports, one in RTF and one in plain text.
 * PerformDrugScreening converts each reported category into a warning object, which is null when
 * the category is empty. It ORs together whether any warning exists, and uses that to pick a
 * status and to attach the disclaimer. CompleteDrugScreeningResults then calls the section helpers
 * in a fixed order. Each helper writes into its own buffers and appends them to the shared
 * builders with a separator only when earlier content exists, so the call order fixes the layout.
 * Other entry points open a database object context for screening, patient monograph lookup and
 * dosing-order grouping.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrugScreening;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static cyviRix.Prm.BusinessObject.DataAccessLayer.DrugScreening;
using AppService.Core.Models.Medication;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    /// <summary>
    /// Implements IDrugScreeningService. The rendering helpers are static and take the shared
    /// StringBuilders as arguments, so they keep no state between calls. The conversion helpers
    /// read only the result object passed in.
    /// </summary>
    public class RxFDBClass : IDrugScreeningService
    {
        /// <summary>
        /// Class-wide log4net logger taken from the framework's logging utility and shared by all
        /// instances.
        /// </summary>
        protected static readonly log4net.ILog logger = cyviRix.Framework.Util.Logging.MyLogger;

        #region Drug Screening Specific Helper Methods

        #region Helpers

        /// <summary>
        /// Builds the opening of the RTF document: the rtf1 group with ANSI code page 1252, a font
        /// table whose only font is Arial as f0, and body text at \fs17 (8.5 point, since RTF sizes
        /// are in half-points). The caller's color table follows, and later \cfN words index into
        /// it. The opening brace is left unclosed; CompleteDrugScreeningResults closes it with its
        /// final "\par }".
        /// </summary>
        private static string RTFHeader(string rtfColorTable)
        {
            return "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Arial;}}\r\n" +
                "\\viewkind4\\uc1\\pard\\f0\\fs17\r\n" + rtfColorTable;
        }

        /// <summary>
        /// Writes the notice that screening was skipped because the drug being added is user
        /// defined. It writes only when UserDefinedDrugWarning is set and flagged IsUserDefined;
        /// PerformDrugScreening sets it only in that case. The message names the drug in double
        /// quotes, for example: ...the user defined medication "MyCompound".
        /// </summary>
        private static void AddingUserDefinedMedicationsRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var _userDefinedAdded = result.UserDefinedDrugWarning;

            if (_userDefinedAdded != null && _userDefinedAdded.IsUserDefined)
            {
                var rtf_msg = new StringBuilder();
                var plain_msg = new StringBuilder();
                // The heading is bold in color 11 of the caller's color table. \li360 indents the
                // body by 360 twips (a quarter inch), and the indent stays in effect until a later
                // \li0 resets it.
                rtf_msg.Append(@"{\b \ltrch \cf11 ADDING USER DEFINED MEDICATION:}\par \li360\ri0\widctlpar\wrapdefault ");
                rtf_msg.Append(@"Drug screening cannot be performed when adding the user defined medication ");
                rtf_msg.Append(@"""" + _userDefinedAdded.DrugName );
                rtf_msg.Append(@""". \par");
                plain_msg.Append("ADDING USER DEFINED MEDICATION:\r\n Drug screening cannot be performed when adding the user defined medication ");
                plain_msg.Append(@""""+ _userDefinedAdded.DrugName );
                plain_msg.Append("\". \r\n");
                // A separator is added only if an earlier section already wrote something, so the
                // first section starts directly after the header. "\par\par" leaves a blank
                // paragraph, and \li0\ri0 clears the previous section's indent. The newline that
                // AppendLine adds is ignored by RTF readers.
                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
                if (plain_sb.Length > 0)
                {
                    // AppendLine adds Environment.NewLine after the two CRLFs, so the plain report
                    // gets several line breaks between sections here, where most other sections
                    // add fewer.
                    plain_sb.AppendLine("\r\n\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }

        /// <summary>
        /// Lists other medications on the patient that are user defined and so were left out of
        /// screening. It returns at once on an empty list. The list is read without a null check,
        /// so it relies on WarnUserDefinedMedications always returning a list.
        /// </summary>
        private static void WarnUserDefinedMedicationsRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var _userDefinedMedications = result.WarnUserDefinedMedications;
            int _totalUserDefinedMedications = _userDefinedMedications.Count;
            if (_totalUserDefinedMedications == 0)
            {
                return;
            }
            var _listOfUserDefinedMedications = new StringBuilder();
            // Builds an English list: the first name is bare, middle names are preceded by ", ",
            // and the last of two or more is preceded by " and " and followed by a period. For
            // ["A","B","C"] this gives "A, B and C." and for ["A","B"] it gives "A and B.". A
            // single name gets no period.
            for (var _i = 0; _i < _totalUserDefinedMedications; _i++)
            {
                var _userDefinedMedication = _userDefinedMedications[_i];

                if (_totalUserDefinedMedications > 1 && _totalUserDefinedMedications == _i + 1)
                {
                    _listOfUserDefinedMedications.Append(" and ");
                    _listOfUserDefinedMedications.Append(_userDefinedMedication);
                    _listOfUserDefinedMedications.Append(".");
                }
                else
                {
                    if (_i + 1 > 1)
                    {
                        _listOfUserDefinedMedications.Append(", ");
                        _listOfUserDefinedMedications.Append(_userDefinedMedication);
                    }
                    else
                    {
                        _listOfUserDefinedMedications.Append(_userDefinedMedication);
                    }
                }
            }

            if (_listOfUserDefinedMedications.Length > 0)
            {
                var rtf_msg = new StringBuilder();
                var plain_msg = new StringBuilder();
                string _wereOrWas = string.Empty;
                // Completes the word "medication" in both messages, so a count of 2 reads
                // "medications were" and a count of 1 reads "medication was".
                if (_totalUserDefinedMedications > 1)
                {
                    _wereOrWas = "s were";
                }
                else
                {
                    _wereOrWas = " was";
                }
                // The plain message is built before the list builder gets its RTF "\par " suffix,
                // so the plain copy holds only the names.
                plain_msg.Append("USER DEFINED MEDICATION PRESENT:\r\nThe following medication");
                plain_msg.Append(_wereOrWas);
                plain_msg.Append(" not included in any drug screening test: ");
                plain_msg.Append(_listOfUserDefinedMedications.ToString());
                plain_msg.Append("\r\n");

                // Reuses the list builder as the RTF message: it appends the paragraph break, then
                // inserts the bold color-11 heading and sentence at position 0.
                _listOfUserDefinedMedications.Append(@"\par ");
                rtf_msg.Append(@"{\b \ltrch \cf11 USER DEFINED MEDICATION PRESENT:}\par \li360\ri0\widctlpar\wrapdefault The following medication");
                rtf_msg.Append(_wereOrWas);
                rtf_msg.Append(" not included in any drug screening test: ");
                _listOfUserDefinedMedications.Insert(0, rtf_msg.ToString());

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(_listOfUserDefinedMedications.ToString());

                

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }

        /// <summary>
        /// Projects the names of nddResults.UserDefinedMedications into a new list. A null or empty
        /// source gives an empty list, never null, which is what the Count check in
        /// PerformDrugScreening and the renderer rely on.
        /// </summary>
        private static List<string> WarnUserDefinedMedications(NDD_DrugScreeningResults nddResults)
        {
            var _userDefinedMedications = new List<string>();
            if (nddResults.UserDefinedMedications == null || nddResults.UserDefinedMedications.Count == 0)
            {
                return _userDefinedMedications;
            }
            _userDefinedMedications.AddRange(nddResults.UserDefinedMedications.Select(x => x.Name));
            return _userDefinedMedications;
        }

        /// <summary>
        /// Adds the custom drug allergy notice inside the allergy section. GetAllergyMessageRTF
        /// passes its own section buffers, so the separator checks here test the section text, not
        /// the whole report. It uses the same list-joining rule as WarnUserDefinedMedicationsRTF
        /// and returns early when there are no user-defined allergies.
        /// </summary>
        private static void WarnUserDefinedAlleriesRTF(DrugScreeningResults.AllergyWarning allergies, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            int _totalUserDefinedAllergies = allergies.UserDefinedDrugAllergies.Count;
            if (_totalUserDefinedAllergies == 0)
            {
                return;
            }
            var _listOfUserDefinedAllergies = new StringBuilder();
            for (var _i = 0; _i < _totalUserDefinedAllergies; _i++)
            {
                var _userDefinedAllergy = allergies.UserDefinedDrugAllergies[_i];

                if (_totalUserDefinedAllergies > 1 && _totalUserDefinedAllergies == _i + 1)
                {
                    _listOfUserDefinedAllergies.Append(" and ");
                    _listOfUserDefinedAllergies.Append(_userDefinedAllergy);
                    _listOfUserDefinedAllergies.Append(".");
                }
                else
                {
                    if (_i + 1 > 1)
                    {
                        _listOfUserDefinedAllergies.Append(", ");
                        _listOfUserDefinedAllergies.Append(_userDefinedAllergy);
                    }
                    else
                    {
                        _listOfUserDefinedAllergies.Append(_userDefinedAllergy);
                    }
                }
            }

            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            string _wereOrWas = string.Empty;
            if (_totalUserDefinedAllergies > 1)
            {
                // Completes "allerg", so 2 entries read "allergies were" and 1 reads "allergy
                // was".
                _wereOrWas = "ies were";
            }
            else
            {
                _wereOrWas = "y was";
            }

            // \li720 indents this block half an inch, deeper than the enclosing allergy section's
            // \li360, and the heading uses color 10. Unlike the sibling helpers, the text begins
            // with a space.
            rtf_msg.Append(@" {\b \ltrch \cf10 CUSTOM DRUG ALLERGY PRESENT:}\par \li720\ri0\widctlpar\wrapdefault The following drug allerg");
            rtf_msg.Append(_wereOrWas);
            rtf_msg.Append(" not included in any allergy to drug screening test: ");
            rtf_msg.Append(_listOfUserDefinedAllergies.ToString());
            rtf_msg.Append(@"\par ");


            plain_msg.Append("CUSTOM DRUG ALLERGY PRESENT:\r\nThe following drug allerg");
            plain_msg.Append(_wereOrWas);
            plain_msg.Append(" not included in any allergy to drug screening test: ");
            plain_msg.Append(_listOfUserDefinedAllergies.ToString());
            plain_msg.Append("\r\n");

            if (rtf_sb.Length > 0)
            {
                rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
            }
            rtf_sb.Append(rtf_msg.ToString());

            // This helper puts one CRLF plus Environment.NewLine between the blocks in the plain
            // copy.
            if (plain_sb.Length > 0)
            {
                plain_sb.AppendLine("\r\n");
            }
            plain_sb.Append(plain_msg.ToString());
        }


        /// <summary>
        /// Writes one "Effect:" line to each builder when the description is non-null. An empty
        /// string still produces an empty Effect line, because only null is skipped. sb1 receives
        /// the RTF form and sb2 the plain form.
        /// </summary>
        private static void GetInteractionEffectRTF(string description, StringBuilder sb1, StringBuilder sb2)
        {
            if (description != null)
            {
                sb1.Append(@"{\b Effect:} ");
                sb1.Append(description);
                sb1.Append(@"\par ");

                sb2.Append("Effect: ");
                sb2.Append(description);
                sb2.Append("\r\n");
            }
        }

        /// <summary>
        /// Renders the interaction section. Free-form Messages come first, one per paragraph. Each
        /// DdimScreenResult follows, separated from the previous content by an extra paragraph
        /// break and made of the message, an optional severity line and up to two Effect lines. A
        /// null Interactions object writes nothing.
        /// </summary>
        private static void GetInteractionMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.Interactions;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();

            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }

            // The separator at the top of each iteration puts a blank line between consecutive
            // interaction entries, because each entry already ends with its own "\par ".
            foreach (DrugScreeningResults.InteractionWarning.DdimScreenResult _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage.ScreenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage.ScreenMessage);
                plain_msg.Append("\r\n");

                if (_screenMessage.Severity != null)
                {
                    rtf_msg.Append(@"{\b Severity:} " + _screenMessage.Severity + @"\par ");
                    plain_msg.Append("Severity: " + _screenMessage.Severity + "\r\n");
                }

                GetInteractionEffectRTF(_screenMessage.ClinicalEffectCode1, rtf_msg, plain_msg);
                GetInteractionEffectRTF(_screenMessage.ClinicalEffectCode2, rtf_msg, plain_msg);
            }

            // The heading is inserted only after the body is known to be non-empty, so a section
            // with no entries leaves no heading. The heading is bold in color 1.
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf1 INTERACTION ALERT:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            // The plain copy is checked separately; it gets its own heading and a single CRLF plus
            // newline as the separator.
            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "INTERACTION ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Renders duplicate-ingredient warnings with the same layout as the interaction section
        /// but with plain string entries and no severity or effect lines. The heading uses color 4.
        /// </summary>
        private static void GetDuplicateIngredientMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.DuplicateIngredients;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf4 DUPLICATE INGREDIENT ALERT:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "DUPLICATE INGREDIENT ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Same layout as the duplicate-ingredient section, using DuplicateTherapy and color 2 for
        /// the heading.
        /// </summary>
        private static void GetDuplicateTherapyMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.DuplicateTherapy;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf2 DUPLICATE THERAPY ALERT:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "DUPLICATE THERAPY ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Same layout, using LactationScreening and color 8. The entries are the sentences that
        /// GetLactationPrecautions builds.
        /// </summary>
        private static void GetLactationMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.LactationScreening;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf8 LACTATION PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "LACTATION PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Same layout, using PediatricScreening and color 7.
        /// </summary>
        private static void GetPediatricMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.PediatricScreening;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf7 PEDIATRIC PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "PEDIATRIC PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Same layout, using GeriatricScreening and color 9.
        /// </summary>
        private static void GetGeriaticMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.GeriatricScreening;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf9 GERIATRIC PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "GERIATRIC PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Renders the allergy section. The order is free-form Messages, then the de-duplicated
        /// screen messages, then one block per AllergyWarningDetail entry, then the nested
        /// custom-allergy notice. The heading in color 3 is inserted only if any of these wrote
        /// text.
        /// </summary>
        private static void GetAllergyMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.Allergies;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            // Each detail block starts after a paragraph break and is followed by labelled lines
            // for each non-empty Ingredient, Specific Allergen Group, Cross Sensitivity and
            // Inactive Ingredient value. _existsSomeDetail records whether any of these lines was
            // written.
            foreach (var detail in message.AllergyWarningDetail)
            {
                bool _existsSomeDetail = false;
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(detail.Message);
                plain_msg.Append(detail.Message);

                if (!string.IsNullOrEmpty(detail.Ingredient))
                {
                    _existsSomeDetail = true;
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }
                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }

                    // The RTF line gets a bold label. The plain copy receives only the value on
                    // its own line.
                    rtf_msg.Append(@"{\b      Ingredient: }");
                    rtf_msg.Append(detail.Ingredient);

                    plain_msg.Append(detail.Ingredient);
                }
                if (!string.IsNullOrEmpty(detail.SpecificAllergenGroup))
                {
                    _existsSomeDetail = true;
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }
                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }

                    rtf_msg.Append(@"{\b      Specific Allergen Group: }");
                    rtf_msg.Append(detail.SpecificAllergenGroup);

                    plain_msg.Append(detail.SpecificAllergenGroup);
                }
                if (!string.IsNullOrEmpty(detail.CrossSensitivity))
                {
                    _existsSomeDetail = true;
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }
                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }

                    rtf_msg.Append(@"{\b      Cross Sensitivity: }");
                    rtf_msg.Append(detail.CrossSensitivity);

                    plain_msg.Append(detail.CrossSensitivity);
                }
                if (!string.IsNullOrEmpty(detail.InactiveIngredient))
                {
                    _existsSomeDetail = true;
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }
                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }

                    rtf_msg.Append(@"{\b      Inactive Ingredient: }");
                    rtf_msg.Append(detail.InactiveIngredient);

                    plain_msg.Append(detail.InactiveIngredient);
                }

                // The closing break is added only after a detail block that had at least one
                // labelled line, because a bare message has no trailing "\par" of its own.
                if (_existsSomeDetail)
                {
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }
                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }
                }
            }

            // The custom-allergy text goes into this section's buffers before the heading check. A
            // result that holds only user-defined allergies still gets the ALLERGY ALERT heading.
            WarnUserDefinedAlleriesRTF(message, rtf_msg, plain_msg);

            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf3 ALLERGY ALERT:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "ALLERGY ALERT:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Same layout as the other precaution sections, using PregnancyScreening and color 5 for
        /// the heading.
        /// </summary>
        private static void GetPregnancyMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.PregnancyScreening;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }
            foreach (string _screenMessage in message.ScreenMessages)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                rtf_msg.Append(_screenMessage);
                rtf_msg.Append(@"\par ");
                plain_msg.Append(_screenMessage);
                plain_msg.Append("\r\n");
            }
            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf5 PREGNANCY PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "PREGNANCY PRECAUTION:\r\n");

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        /// <summary>
        /// Renders drug-disease contraindications. Free-form Messages are written back to back
        /// without leading separators. Each screen message is preceded by a break when the buffer
        /// has text and is followed by an optional bold Severity line. The heading uses color 6.
        /// </summary>
        private static void GetMedicalConditionMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.MedicalConditions;
            if (message == null)
            {
                return;
            }
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();
            if (message.Messages.Count > 0)
            {
                foreach (string _message in message.Messages)
                {
                    rtf_msg.Append(_message);
                    rtf_msg.Append(@"\par ");
                    plain_msg.Append(_message);
                    plain_msg.Append("\r\n");
                }
            }


            if (message.ScreenMessages.Count > 0)
            {
                foreach (DrugScreeningResults.MedicalConditionWarning.ScreenMessage _screenMessage in message.ScreenMessages)
                {
                    if (rtf_msg.Length > 0)
                    {
                        rtf_msg.Append(@"\par ");
                    }

                    rtf_msg.Append(_screenMessage.Message);
                    rtf_msg.Append(@"\par ");

                    if (plain_msg.Length > 0)
                    {
                        plain_msg.Append("\r\n");
                    }
                    plain_msg.Append(_screenMessage.Message);
                    plain_msg.Append("\r\n");

                    if (_screenMessage.Severity != null)
                    {
                        rtf_msg.Append(@"{\b Severity:} " + _screenMessage.Severity + @"\par ");
                        plain_msg.Append("Severity: " + _screenMessage.Severity + "\r\n");
                    }
                }
            }

            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf6 MEDICAL CONDITION PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "MEDICAL CONDITION PRECAUTION:\r\n");
                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }

        /// <summary>
        /// Renders the ActX alerts as one section in color 9. It is called after the version
        /// footer, so it appears at the very end of both reports. Each alert writes a Seriousness
        /// line and a Summary line.
        /// </summary>
        private static void GetActXMessageRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            var message = result.ActXScreening;
            if (message == null) return;
            var rtf_msg = new StringBuilder();
            var plain_msg = new StringBuilder();

            if (message.Alerts.Count > 0)
            {
                if (rtf_msg.Length > 0)
                {
                    rtf_msg.Append(@"\par ");
                }
                if (plain_msg.Length > 0)
                {
                    plain_msg.Append("\r\n");
                }
                // Within an alert, Seriousness is followed by a paragraph break, but the Summary
                // is not followed by one, so the next alert's text continues straight after it.
                foreach (var alert in message.Alerts)
                {
                    rtf_msg.Append("Seriousness: " + alert.Seriousness);
                    rtf_msg.Append(@"\par ");
                    rtf_msg.Append("Summary: " + alert.ShortSummary);
                    plain_msg.Append("Seriousness: " + alert.Seriousness);
                    plain_msg.Append("\r\n");
                    plain_msg.Append("Summary: " + alert.ShortSummary);
                }
            }

            if (rtf_msg.Length > 0)
            {
                rtf_msg.Insert(0, @"{\b \ltrch \cf9 ActX PRECAUTION:}\par \li360\ri0\widctlpar\wrapdefault ");

                if (rtf_sb.Length > 0)
                {
                    rtf_sb.AppendLine(@"\par\par\li0\ri0 ");
                }
                rtf_sb.Append(rtf_msg.ToString());
            }

            if (plain_msg.Length > 0)
            {
                plain_msg.Insert(0, "ActX PRECAUTION:\r\n");

                if (plain_sb.Length > 0)
                {
                    plain_sb.AppendLine("\r\n");
                }
                plain_sb.Append(plain_msg.ToString());
            }
        }


        private static void GetFDBVersionInformationRTF(DrugScreeningResults result, StringBuilder rtf_sb, StringBuilder plain_sb)
        {
            rtf_sb.Append(@"\par\par");
            plain_sb.Append("\r\n\r\n");
            if (result.Version != null)
            {
                string _expirationWarning = result.Version.ExpirationWarning;

                rtf_sb.Append(@"\qc ");

                if (!string.IsNullOrEmpty(_expirationWarning))
                {
                    rtf_sb.Append(@"{\b \ltrch \cf12 ");
                    rtf_sb.Append( _expirationWarning);
                    rtf_sb.Append(@"\par }");
                }
                rtf_sb.Append(result.Version.VersionInformation);
                rtf_sb.Append(@"\par ");
                rtf_sb.Append(result.Version.Copyright);
                rtf_sb.Append(@"\par \ql");
                if (!string.IsNullOrEmpty(_expirationWarning))
                {
                    plain_sb.Append(_expirationWarning);
                    plain_sb.Append("\r\n");
                }
                plain_sb.Append(result.Version.VersionInformation);
                plain_sb.Append("\r\n");
                plain_sb.Append(result.Version.Copyright);
                plain_sb.Append("\r\n");
            }
        }
        /// <summary>
        /// Builds the warning that marks the prospective drug as user defined and carries its name
        /// for the RTF and plain notices.
        /// </summary>
        private static DrugScreeningResults.NewDrugWarning AddingUserDefinedMedications(DrugItem newDrug)
        {
            return new DrugScreeningResults.NewDrugWarning { IsUserDefined = true, DrugName = newDrug.Name };
        }

        /// <summary>
        /// Maps each ActX clinical result to a MedicationAlert, copying the action name,
        /// seriousness and the short and extended summaries. The output has the same order and
        /// count as actXResults.results.
        /// </summary>
        private static List<DrugScreeningResults.ActXWarning.MedicationAlert> GetActXAlerts(RestClients.ActX.JsonResponseObjects.ClinicalResults actXResults)
        {
            var results = new List<DrugScreeningResults.ActXWarning.MedicationAlert>();
            foreach(var alert in actXResults.results)
            {
                results.Add(new DrugScreeningResults.ActXWarning.MedicationAlert
                {
                    MedicationName = alert.action_name,
                    Seriousness = alert.seriousness,
                    ShortSummary = alert.clinical_summary,
                    ExtendedSummary = alert.extended_clinical_information
                });
            }
            return results;
        }

        /// <summary>
        /// Returns null when there is no ActX payload, when it yields no alerts, or when any
        /// exception is thrown while converting. A failure here leaves the ActX section empty
        /// instead of stopping the screening. It is public and static, so it needs no instance.
        /// </summary>
        public static DrugScreeningResults.ActXWarning GetActXMessage(NDD_DrugScreeningResults nddResults)
        {
            if (nddResults?.ActXMedicationAlert == null) return null;

            try
            {
                var alerts = GetActXAlerts(nddResults.ActXMedicationAlert);
                if (alerts == null || alerts.Count < 1) return null;
                var actXText = new DrugScreeningResults.ActXWarning
                {
                    Alerts = alerts
                };
                return actXText;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Renders the final reports and stores them on the result. An error result gets the header
        /// and a single bold sentence. Otherwise the sections run in a fixed order, with a fallback
        /// sentence when nothing was written, followed by the header and the optional disclaimer.
        /// Every path then appends the version footer and the ActX section and closes the RTF
        /// group.
        /// </summary>
        private static void CompleteDrugScreeningResults(DrugScreeningParameters parameters, DrugScreeningResults result)
        {
            var rtf_sb = new StringBuilder();
            var plain_sb = new StringBuilder();
            
            // The three known errors each start with the header, because the body text is appended
            // after it.
            if (result.Error == DrugScreeningError.NoOptionsSelected)
            {
                rtf_sb.Append(RTFHeader(parameters.RTFColorTable));
                rtf_sb.Append(@"{\b None of the drug screening options have been selected.}\par");
                plain_sb.Append("None of the drug screening options have been selected.\r\n");
            }
            else if (result.Error == DrugScreeningError.NoMedicationsToScreen)
            {
                rtf_sb.Append(RTFHeader(parameters.RTFColorTable));
                rtf_sb.Append(@"{\b The patient does not have any active medications to screen.}\par");
                plain_sb.Append("The patient does not have any active medications to screen.\r\n");
            }
            else if (result.Error == DrugScreeningError.NothingToScreen)
            {
                // This case passes an empty color table to the header, unlike the other branches,
                // which pass parameters.RTFColorTable.
                rtf_sb.Append(RTFHeader(string.Empty));
                rtf_sb.Append(@"{\b There was nothing to screen.}\par");
                plain_sb.Append("There was nothing to screen.\r\n");
            }
            else
            {
                // The user-defined notice is written first. When the prospective drug is user
                // defined, no other section is rendered, since PerformDrugScreening builds no
                // other warnings in that case.
                AddingUserDefinedMedicationsRTF(result, rtf_sb, plain_sb);
                if (!result.ProspectiveDrugIsUserDefined)
                {
                    GetInteractionMessageRTF(result, rtf_sb, plain_sb);
                    GetDuplicateTherapyMessageRTF(result, rtf_sb, plain_sb);
                    GetDuplicateIngredientMessageRTF(result, rtf_sb, plain_sb);
                    GetAllergyMessageRTF(result, rtf_sb, plain_sb);
                    GetMedicalConditionMessageRTF(result, rtf_sb, plain_sb);
                    GetPregnancyMessageRTF(result, rtf_sb, plain_sb);
                    GetLactationMessageRTF(result, rtf_sb, plain_sb);
                    GetPediatricMessageRTF(result, rtf_sb, plain_sb);
                    GetGeriaticMessageRTF(result, rtf_sb, plain_sb);
                    WarnUserDefinedMedicationsRTF(result, rtf_sb, plain_sb);
                }
                // The RTF and plain fallbacks are checked separately. An empty report in either
                // format gets the fallback sentence without a heading.
                if (rtf_sb.Length == 0)
                {
                    rtf_sb.Append(@"{\b No medication alerts or precautions were found from FDB.}");
                }
                if (plain_sb.Length == 0)
                {
                    plain_sb.Append("No medication alerts or precautions were found from FDB.");
                }
                // The header is inserted at the front only now, because each section helper
                // decides whether to add a leading separator from rtf_sb.Length. With the header
                // already present, the first section would get a spurious blank gap.
                rtf_sb.Insert(0, RTFHeader(parameters.RTFColorTable));
                // The disclaimer follows the body after a blank paragraph in RTF and after a
                // single CRLF in the plain copy. PerformDrugScreening sets it only when a warning
                // was raised.
                if (!string.IsNullOrEmpty(result.DisclaimerText))
                {
                    rtf_sb.Append(@"\par\par ");
                    rtf_sb.Append(result.DisclaimerText);
                    plain_sb.Append("\r\n");
                    plain_sb.Append(result.DisclaimerText);
                }
            }

            GetFDBVersionInformationRTF(result, rtf_sb, plain_sb);
            // A paragraph break separates the footer from the ActX section in both reports.
            rtf_sb.Append(@"\par");
            plain_sb.Append("\r\n");
            GetActXMessageRTF(result, rtf_sb, plain_sb);
            // The closing brace ends the group opened by "{\rtf1" in RTFHeader, so this must stay
            // the last RTF text written.
            rtf_sb.Append(@"\par }");

            result.RTFResults = rtf_sb.ToString();
            result.PlainTextResults = plain_sb.ToString();
            // Copies the criteria used, or null when no parameters object was given.
            result.DrugScreeningCriteria = parameters != null ? parameters.DrugScreeningCriteria : null;
        }
        #endregion

        #region File Processes
        /// <summary>
        /// Removes every occurrence of the version disclaimer from a plain-text report, for example
        /// the PlainTextResults produced above. A null plainText throws, because Replace is called
        /// on it.
        /// </summary>
        public static string ProcessDrugScreeningPlainText(string plainText)
        {
            return plainText.Replace(NDD_VersionDisclaimer.Disclaimer, "");
        }
        #endregion

        #endregion

        #region Screenings

        /// <summary>
        /// Builds the allergy warning from AllergyAlerts and UserDefinedAllergies, either of which
        /// may be null. It returns null when there are no alerts and no user-defined allergies, so
        /// the result carries no allergy section.
        /// </summary>
        private DrugScreeningResults.AllergyWarning GetAllergyAlert(NDD_DrugScreeningResults nddResults)
        {
            var _screenMessages = new List<string>();
            var _userDefinedMedications = new List<string>();
            var _allergyMessages = new List<DrugScreeningResults.AllergyWarningDetailDto>();
           
            if (nddResults.AllergyAlerts != null)
            {
                foreach (NDD_AllergyAlert alert in nddResults.AllergyAlerts)
                {
                    var _message = NDD_AllergyAlert.ScreeningMessage(alert, false);
                    // ScreenMessages keeps each distinct message text once, in first-seen order.
                    // AllergyWarningDetail keeps one entry per alert, including alerts whose
                    // message text repeats.
                    if (!_screenMessages.Contains(_message))
                    {
                        _screenMessages.Add(_message);
                    }

                    var _detail = new DrugScreeningResults.AllergyWarningDetailDto()
                    {
                        Message = _message,
                        CrossSensitivity = alert.CrossSensitivity,
                        InactiveIngredient = alert.InactiveIngredient,
                        Ingredient = alert.Ingredient,
                        SpecificAllergenGroup = alert.SpecificAllergenGroup,
                    };
                    _allergyMessages.Add(_detail);
                }
            }
           
            // The DrugName of each user-defined allergy becomes an entry in
            // UserDefinedDrugAllergies, which WarnUserDefinedAlleriesRTF later lists by name.
            if (nddResults.UserDefinedAllergies != null)
            {
                _userDefinedMedications =
                     nddResults.UserDefinedAllergies.Select(x => x.DrugName).ToList();
            }


            if (_allergyMessages.Count == 0 && _userDefinedMedications.Count == 0)
            {
                return null;
            }
            else
            {
                return new DrugScreeningResults.AllergyWarning
                {
                    Messages = new List<string>(),
                    ScreenMessages = _screenMessages,
                    AllergyWarningDetail = _allergyMessages,
                    UserDefinedDrugAllergies = _userDefinedMedications
                };
            }
        }

        /// <summary>
        /// Converts each drug-to-drug interaction into a DdimScreenResult holding the formatted
        /// message, the severity description and the two clinical effect texts. The caller checks
        /// DrugToDrugInteractions for null first; an empty list gives null.
        /// </summary>
        private DrugScreeningResults.InteractionWarning GetDrugToDrugInteraction(NDD_DrugScreeningResults nddResults)
        {
            var _screenMessages = new List<DrugScreeningResults.InteractionWarning.DdimScreenResult>();
            var _interactionMessages = nddResults.DrugToDrugInteractions;
            foreach (var interactionMessage in _interactionMessages)
            {
                var result = new DrugScreeningResults.InteractionWarning.DdimScreenResult();
                result.ScreenMessage = NDD_DrugToDrugInteraction.ScreeningMessage(interactionMessage, false);
                result.Severity = interactionMessage.SeverityLevelDescription;
                result.ClinicalEffectCode1 = interactionMessage.ClinicalEffectText1;
                result.ClinicalEffectCode2 = interactionMessage.ClinicalEffectText2;
                _screenMessages.Add(result);
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.InteractionWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Formats each duplicate therapy through NDD_DuplicateTherapy.ScreeningMessage. It returns
        /// null when there are none, and the caller must pass a non-null DuplicateTherapies list.
        /// </summary>
        private static DrugScreeningResults.DuplicateTherapyWarning GetDuplicateTherapy(NDD_DrugScreeningResults nddResults)
        {
            var _screenMessages = new List<string>();
            var _interactionMessages = nddResults.DuplicateTherapies;
            foreach (var interactionMessage in _interactionMessages)
            {
                var _message = NDD_DuplicateTherapy.ScreeningMessage(interactionMessage, false);
                _screenMessages.Add(_message);
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.DuplicateTherapyWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Same conversion as GetDuplicateTherapy, applied to DuplicateIngredients.
        /// </summary>
        private static DrugScreeningResults.DuplicateIngredientWarning GetDuplicateIngredient(NDD_DrugScreeningResults nddResults)
        {
            var _screenMessages = new List<string>();
            var _interactionMessages = nddResults.DuplicateIngredients;
            foreach (var interactionMessage in _interactionMessages)
            {
                var _message = NDD_DuplicateIngredient.ScreeningMessage(interactionMessage, false);
                _screenMessages.Add(_message);
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.DuplicateIngredientWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Pairs each contraindication's formatted message with its severity description, which the
        /// renderer prints as a separate Severity line. An empty list gives null.
        /// </summary>
        private DrugScreeningResults.MedicalConditionWarning GetMedicalCondition(NDD_DrugScreeningResults nddResults)
        {
            var _screenMessages = new List<DrugScreeningResults.MedicalConditionWarning.ScreenMessage>();
            var _interactionMessages = nddResults.DrugDiseaseContraindications;
            foreach (var interactionMessage in _interactionMessages)
            {
                var message = new DrugScreeningResults.MedicalConditionWarning.ScreenMessage
                {
                    Message = NDD_DrugDiseaseContraindications.SceeningMessage(interactionMessage, false),
                    Severity = interactionMessage.SeverityDescription
                };
                _screenMessages.Add(message);
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.MedicalConditionWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Builds one sentence per geriatric precaution, for example "DrugX use has
        /// &lt;severity&gt;: &lt;narrative&gt;". The builder is cleared after each entry so the
        /// sentences do not accumulate. No entries gives null.
        /// </summary>
        private DrugScreeningResults.GeriatricWarning GetGeriaticPrecautions(NDD_DrugScreeningResults nddResults)
        {
            var _interactionMessages = nddResults.GeriatricPrecautions;
            var _screenMessages = new List<string>();
            var _tempMessage = new StringBuilder();
            foreach (var interactionMessage in _interactionMessages)
            {
                _tempMessage.Append(interactionMessage.MedicationName + " use has ");
                _tempMessage.Append(interactionMessage.SeverityDescription + ": ");
                _tempMessage.Append(interactionMessage.Narrative);
                _screenMessages.Add(_tempMessage.ToString());
                _tempMessage.Clear();
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.GeriatricWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Each pregnancy entry reads "&lt;medication&gt; use has FDA-ASSIGNED SEVERITY LEVEL OF
        /// &lt;Severity_Level&gt;: &lt;SeverityDescription&gt;". Unlike the geriatric and pediatric
        /// sentences, it has no narrative.
        /// </summary>
        private DrugScreeningResults.PregnancyWarning GetPregnancyPrecautions(NDD_DrugScreeningResults nddResults)
        {
            var _interactionMessages = nddResults.PregnancyPrecautions;
            var _screenMessages = new List<string>();
            var _tempMessage = new StringBuilder();
            foreach (var interactionMessage in _interactionMessages)
            {
                _tempMessage.Append(interactionMessage.MedicationName + " use has ");
                _tempMessage.Append("FDA-ASSIGNED SEVERITY LEVEL OF ");
                _tempMessage.Append(interactionMessage.Severity_Level + ": ");
                _tempMessage.Append(interactionMessage.SeverityDescription);
                _screenMessages.Add(_tempMessage.ToString());
                _tempMessage.Clear();
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.PregnancyWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Same sentence shape as GetGeriaticPrecautions, taken from PediatricPrecautions.
        /// </summary>
        private DrugScreeningResults.PediatricWarning GetPediatricPrecautions(NDD_DrugScreeningResults nddResults)
        {
            var _interactionMessages = nddResults.PediatricPrecautions;
            var _screenMessages = new List<string>();
            var _tempMessage = new StringBuilder();
            foreach (var interactionMessage in _interactionMessages)
            {
                _tempMessage.Append(interactionMessage.MedicationName + " use has ");
                _tempMessage.Append(interactionMessage.SeverityDescription + ": ");
                _tempMessage.Append(interactionMessage.Narrative);
                _screenMessages.Add(_tempMessage.ToString());
                _tempMessage.Clear();
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.PediatricWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Each lactation entry reads "&lt;medication&gt; (based on the ingredient
        /// &lt;Description&gt;) use has &lt;level&gt;: &lt;description&gt;". The infant-effects and
        /// excretion texts are appended after a space only when they are non-empty.
        /// </summary>
        private DrugScreeningResults.LactationWarning GetLactationPrecautions(NDD_DrugScreeningResults nddResults)
        {
            var _interactionMessages = nddResults.LactationPrecautions;
            var _screenMessages = new List<string>();
            var _tempMessage = new StringBuilder();
            foreach (var interactionMessage in _interactionMessages)
            {
                _tempMessage.Append(interactionMessage.MedicationName);
                _tempMessage.Append(" (based on the ingredient ");
                _tempMessage.Append(interactionMessage.Description);
                _tempMessage.Append(") use has ");
                _tempMessage.Append(interactionMessage.SeverityLevelDescription + ": ");
                _tempMessage.Append(interactionMessage.SeverityDescription);
                if (!string.IsNullOrEmpty(interactionMessage.EffectsOnInfant))
                {
                    _tempMessage.Append(" " + interactionMessage.EffectsOnInfant);
                }
                if (!string.IsNullOrEmpty(interactionMessage.ExcretionPotential))
                {
                    _tempMessage.Append(" " + interactionMessage.ExcretionPotential);
                }
                _screenMessages.Add(_tempMessage.ToString());
                _tempMessage.Clear();
            }
            if (_screenMessages.Count == 0)
            {
                return null;
            }
            return new DrugScreeningResults.LactationWarning
            {
                Messages = new List<string>(),
                ScreenMessages = _screenMessages
            };
        }

        /// <summary>
        /// Copies a dosing-order row into a DosingOrder. Each numeric field uses the row's value,
        /// cast to double or int, when its companion ...Null member is non-null, and 0 otherwise.
        /// Text fields are copied as they are.
        /// </summary>
        private static DosingOrder AssignDosingOrder(NDD_DosingOrderInformation doi)
        {
            var _dosingOrder = new DosingOrder
            {
                AdditionalInstructions = doi.AdditionalInstructions,
                DoseFormHigh = doi.DoseFormHighNull != null ? (double)doi.DoseFormHigh : 0,
                DoseFormHighUnitDescription = doi.DoseFormHighUnitDescription,
                DoseFormLow = doi.DoseFormLowNull != null ? (double)doi.DoseFormLow : 0,
                DoseFormLowUnitDescription = doi.DoseFormLowUnitDescription,
                DoseHigh = doi.DoseHighNull != null ? (double)doi.DoseHigh : 0,
                DoseHighUnitDescription = doi.DoseHighUnitDescription,
                DoseLow = doi.DoseLowNull != null ? (double)doi.DoseLow : 0,
                DoseLowUnitDescription = doi.DoseLowUnitDescription,
                DurationHigh = doi.DurationHighNull != null ? (int)doi.DurationHigh : 0,
                DurationHighUnitDescription = doi.DurationHighUnitDescription,
                DurationLow = doi.DurationLowNull != null ? (int)doi.DurationLow : 0,
                DurationLowUnitDescription = doi.DurationLowUnitDescription,
                FullOrderText = doi.FullOrderText,
                FrequencyHigh = doi.FrequencyHighNull != null ? (int)doi.FrequencyHigh : 0,
                FrequencyLow = doi.FrequencyLowNull != null ? (int)doi.FrequencyLow : 0,
                IntervalHigh = doi.IntervalHighNull != null ? (int)doi.IntervalHigh : 0,
                IntervalHighUnitDescription = doi.IntervalHighUnitDescription,
                IntervalLow = doi.IntervalLowNull != null ? (int)doi.IntervalLow : 0,
                IntervalLowUnitDescription = doi.IntervalLowUnitDescription
            };
            return _dosingOrder;
        }

        /// <summary>
        /// Formats age limits given in days, or returns "" when high is 0 or less. A value under 90
        /// is shown in days, one over 730 in whole years (days / 365), and the rest in months (days
        /// / 30). For example, low 30 and high 1095 give "Age range: 30 days to 3 years", and 365
        /// days gives "12 month".
        /// </summary>
        private string CreateAgeRange(int low, int high)
        {
            StringBuilder tempAgeRange = new StringBuilder();
            if (high > 0)
            {
                tempAgeRange.Append("Age range: ");
                if (low < 90)
                {
                    tempAgeRange.Append(low.ToString());
                    tempAgeRange.Append(" day");
                }
                else if (low > 730)
                {
                    tempAgeRange.Append((low / 365).ToString());
                    tempAgeRange.Append(" year");
                }
                else
                {
                    tempAgeRange.Append((low / 30).ToString());
                    tempAgeRange.Append(" month");
                }
                // The plural "s" depends on the raw day count, not on the converted number.
                if (low > 1)
                {
                    tempAgeRange.Append("s");
                }
                tempAgeRange.Append(" to ");
                if (high < 90)
                {
                    tempAgeRange.Append(high.ToString());
                    tempAgeRange.Append(" day");
                }
                else if (high > 730)
                {
                    tempAgeRange.Append((high / 365).ToString());
                    tempAgeRange.Append(" year");
                }
                else
                {
                    tempAgeRange.Append((high / 30).ToString());
                    tempAgeRange.Append(" month");
                }
                if (high > 1)
                {
                    tempAgeRange.Append("s");
                }
            }
            return tempAgeRange.ToString();
        }
        #endregion

        /// <summary>
        /// Opens an object context named after this class's runtime type, runs the screening and
        /// disposes the context when the result is returned.
        /// </summary>
        public DrugScreeningResults DrugScreening(IDBContext dbContext, DrugScreeningParameters parameters)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                var result = PerformDrugScreening(objectContext, parameters);
                return result;
            }
        }

        /// <summary>
        /// Looks up the education monograph text by one kind of id. MedID fills medicationid and
        /// GCNSeqNo fills GCNSeqNo; any other load type leaves all three ids 0. TradeNameID is
        /// passed as 0 in every case.
        /// </summary>
        public string GetPatientMonograph(IDBContext dbContext, int id, string name, fdbDispensableDrugLoadType type)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                int medicationid = 0;
                int GCNSeqNo = 0;
                int TradeNameID = 0;
                if (type == fdbDispensableDrugLoadType.fdbDDLTMedID)
                {
                    medicationid = id;
                }
                else if (type == fdbDispensableDrugLoadType.fdbDDLTGCNSeqNo)
                {
                    GCNSeqNo = id;
                }

                return NDD_EducationMonograph.GetEducationMonograph(objectContext, medicationid, GCNSeqNo, TradeNameID);
            }
        }

        /// <summary>
        /// Groups dosing-order rows into one DosingOrderInformation per run of consecutive rows
        /// that share a DXID, with a null DXID counted as 0. The rows are therefore expected to
        /// come ordered by DXID. Each group takes its age range, indication and default flag from
        /// its first row and holds one DosingOrder per row. No rows gives an empty array.
        /// </summary>
        public DosingOrderInformation[] DosingOrderInformationList(IDBContext dbContext, DrugItem drugItem, 
            string doseType, string icd_Code, int ageInDays)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                List<DosingOrderInformation> _dosingInformationList = new List<DosingOrderInformation>();
                List<DosingOrder> _dosingOrders = new List<DosingOrder>();

                var _dosingOrderInformationList = NDD_DosingOrderInformation.GetDosingOrderInformation(
                    objectContext, ageInDays, icd_Code, drugItem.MEDID, drugItem.GCNSeqNo);

                int _currentDXID = -1;
                // Records whether the query was narrowed by age or diagnosis code. This decides
                // whether the "no default order" placeholder can be added.
                bool _orderCriteria = (ageInDays > 0 || !string.IsNullOrEmpty(icd_Code));
                bool _existsOrders = false;

                DosingOrderInformation _dosingOrderInformation = null;

                foreach (var doi in _dosingOrderInformationList)
                {
                    var _defaultOrder = doi.DefaultDosingOrderNull != null ? doi.DefaultDosingOrder : false;
                    var _dxid = doi.DXIDNull != null ? (int)doi.DXID : 0;

                    // A new DXID closes the open group by copying its collected orders into an
                    // array before starting a fresh one. For rows with DXIDs 0,0,5 this yields two
                    // groups holding 2 orders and 1 order.
                    if (_currentDXID != _dxid)
                    {
                        if (_dosingOrderInformation != null)
                        {
                            DosingOrder[] _orders = new DosingOrder[_dosingOrders.Count];
                            _dosingOrders.CopyTo(_orders);
                            _dosingOrderInformation.DosingOrders = _orders;
                            _dosingInformationList.Add(_dosingOrderInformation);
                            _dosingOrders.Clear();
                        }

                        // _existsOrders is false only before the first group, so the placeholder
                        // can appear only at the front. It appears when there are no age or
                        // diagnosis criteria and the first group's DXID is positive, that is, when
                        // the rows start without a DXID 0 group.
                        if (!_orderCriteria && _dxid > 0 && !_existsOrders)
                        {
                            _dosingOrderInformation = new DosingOrderInformation();
                            _dosingOrderInformation.IndicationDescription = "No default order available for this item.";
                            _dosingOrderInformation.HitIndicationDescription = _dosingOrderInformation.IndicationDescription;
                            _dosingOrderInformation.DefaultOrder = true;
                            
                            _dosingInformationList.Add(_dosingOrderInformation );
                        }

                        _existsOrders = true;
                        
                        _dosingOrderInformation = new DosingOrderInformation();
                        _dosingOrderInformation.DosingOrders = new DosingOrder[0];
                        _dosingOrderInformation.AgeInDaysHigh = doi.AgeInDaysHighNull != null ? doi.AgeInDaysHigh : 0;
                        _dosingOrderInformation.AgeInDaysLow = doi.AgeInDaysLowNull != null ? doi.AgeInDaysLow : 0;
                        _dosingOrderInformation.AgeRange = CreateAgeRange(_dosingOrderInformation.AgeInDaysLow, _dosingOrderInformation.AgeInDaysHigh);
                        _dosingOrderInformation.DefaultOrder = _defaultOrder;
                        _dosingOrderInformation.HitIndicationDescription = doi.IndicationDescription;
                        _dosingOrderInformation.IndicationDescription = doi.IndicationDescription;
                        // A group whose first row is flagged default is labelled "Default order"
                        // instead of its indication text.
                        if (_defaultOrder)
                        {
                            _dosingOrderInformation.IndicationDescription = "Default order";
                            _dosingOrderInformation.HitIndicationDescription = _dosingOrderInformation.IndicationDescription;
                        }

                        _currentDXID = _dxid;
                    }

                    _dosingOrders.Add(AssignDosingOrder(doi));
                }

                // The last group has no following DXID change to close it, so it is flushed here
                // after the loop.
                if (_dosingOrderInformation != null)
                {
                    DosingOrder[] _orders = new DosingOrder[_dosingOrders.Count];
                    _dosingOrders.CopyTo(_orders);
                    _dosingOrderInformation.DosingOrders = _orders;
                    _dosingInformationList.Add(_dosingOrderInformation);
                }

                DosingOrderInformation[] _ret = new DosingOrderInformation[_dosingInformationList.Count];
                _dosingInformationList.CopyTo(_ret);



                return _ret;
            }
        }

        /// <summary>
        /// Runs the lower-level screening, copies version information and any error, and otherwise
        /// converts each non-null category into a warning. _botheredUser is ORed together from all
        /// of these conversions. That flag decides the disclaimer and the status, and
        /// CompleteDrugScreeningResults renders the reports on every path.
        /// </summary>
        public DrugScreeningResults PerformDrugScreening(ObjectContext objectContext, DrugScreeningParameters parameters)
        {
            NDD_DrugScreeningService _nddDrugScreeningService = new NDD_DrugScreeningService();
            NDD_DrugScreeningResults _nddDrugScreeningResults = _nddDrugScreeningService.PerformDrugScreening(objectContext, parameters);
            bool _botheredUser = false;

            var results = new DrugScreeningResults
            {
                Version = _nddDrugScreeningService.GetFDBVersionInformation(_nddDrugScreeningResults)
            };

            // When the lower-level screening reports an error, no warnings are built and no Status
            // is assigned here. The renderer then writes the error sentence.
            if (_nddDrugScreeningResults.Error != null)
            {
                results.Error = _nddDrugScreeningResults.Error ;
            }
            else
            {
                // A user-defined prospective drug skips every other screen. It counts as a
                // warning, so the status becomes Warning, but no disclaimer is attached because
                // that assignment is in the other branch.
                if (_nddDrugScreeningResults.ProspectiveDrugIsUserDefined)
                {
                    results.ProspectiveDrugIsUserDefined = true;
                    results.UserDefinedDrugWarning = AddingUserDefinedMedications(parameters.NewDrugItem);
                    _botheredUser = true;
                }
                else
                {
                    // These categories are converted only when their list is present, because
                    // their converters iterate the list without a null check.
                    if (_nddDrugScreeningResults.DrugToDrugInteractions != null)
                    {
                        results.Interactions = GetDrugToDrugInteraction(_nddDrugScreeningResults);
                        _botheredUser |= results.Interactions != null;
                    }

                    if (_nddDrugScreeningResults.DuplicateTherapies != null)
                    {
                        results.DuplicateTherapy = GetDuplicateTherapy(_nddDrugScreeningResults);
                        _botheredUser |= results.DuplicateTherapy != null;
                    }

                    if (_nddDrugScreeningResults.DuplicateIngredients != null)
                    {
                        results.DuplicateIngredients = GetDuplicateIngredient(_nddDrugScreeningResults);
                       _botheredUser |= results.DuplicateIngredients != null;

                    }

                    // The allergy and ActX conversions run unconditionally, because each one
                    // handles its own null input and returns null when there is nothing to report.
                    results.Allergies = GetAllergyAlert(_nddDrugScreeningResults);
                    _botheredUser |= results.Allergies != null;


                    if (_nddDrugScreeningResults.DrugDiseaseContraindications != null)
                    {
                        results.MedicalConditions = GetMedicalCondition(_nddDrugScreeningResults);
                        _botheredUser |= results.MedicalConditions != null;
                    }
                    if (_nddDrugScreeningResults.PregnancyPrecautions != null)
                    {
                        results.PregnancyScreening = GetPregnancyPrecautions(_nddDrugScreeningResults);
                        _botheredUser |= results.PregnancyScreening != null;
                    }
                    if (_nddDrugScreeningResults.LactationPrecautions != null)
                    {
                        results.LactationScreening = GetLactationPrecautions(_nddDrugScreeningResults);
                        _botheredUser |= results.LactationScreening != null;
                    }
                    if (_nddDrugScreeningResults.PediatricPrecautions != null)
                    {
                        results.PediatricScreening = GetPediatricPrecautions(_nddDrugScreeningResults);
                        _botheredUser |= results.PediatricScreening != null;
                    }
                    if (_nddDrugScreeningResults.GeriatricPrecautions != null)
                    {
                        results.GeriatricScreening = GetGeriaticPrecautions(_nddDrugScreeningResults);
                        _botheredUser |= results.GeriatricScreening != null;
                    }

                    results.ActXScreening = GetActXMessage(_nddDrugScreeningResults);
                    _botheredUser |= results.ActXScreening != null;

                    
                    // Always returns a list. A non-empty list of user-defined medications on the
                    // patient counts as a warning even when no screen found anything.
                    results.WarnUserDefinedMedications = WarnUserDefinedMedications(_nddDrugScreeningResults);
                    _botheredUser |= results.WarnUserDefinedMedications.Count  > 0;


                    // The disclaimer is attached only when some warning was produced, so a clean
                    // result carries no disclaimer text.
                    if (_botheredUser)
                    {
                        results.DisclaimerText = NDD_VersionDisclaimer.Disclaimer;
                    }
                }

                // Warnings take priority. Without them, the result is Expired only when the
                // version reports a non-null NumberOfDaysExpired and WarnWhenExpired is set;
                // otherwise it is Clear.
                if (_botheredUser)
                {
                    results.Status = ScreeningStatus.Warning;
                }
                else if (results.Version != null &&
                    results.Version.NumberOfDaysExpired != null &&
                    results.Version.WarnWhenExpired)
                {
                    results.Status = ScreeningStatus.Expired;
                }
                else
                {
                    results.Status = ScreeningStatus.Clear;
                }

            }

            // Rendering happens here on every path, including errors, so RTFResults and
            // PlainTextResults are set whenever a result is returned.
            CompleteDrugScreeningResults(parameters, results);
            return results;
        }
    }
}
