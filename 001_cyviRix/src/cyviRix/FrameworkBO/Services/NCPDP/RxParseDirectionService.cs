/*
 * Converts medication directions into a RxParseDirectionDto and copies such DTOs onto medication
 * records. The DTO separates action, dosage quantity, unit, route, frequency, PRN and leftover
 * text, and keeps a normalized Guid or value beside each recognized part. Free text is matched
 * against one anchored regular expression built from the nested phrase classes, and is split on
 * "then" when the whole text does not fit. Structured NCPDP SCRIPT instructions go through the SS
 * helpers, and FuzzyFilter drops results whose source holds data the DTO cannot carry.
 * SigTextFromDto renders a DTO back to text for merging and storage.
 */
using AppService.Core.Models.Medication;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.V2017071SCRIPT;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Rx;
using cyviRix.Framework.Xml;
using System.Xml;
using System.Collections.Generic;
using System;

using System.Linq;
using System.Text.RegularExpressions;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// Its only instance state is medid2RxNormCode, which UpdateMedicationSIGForHxImport fills, so
    /// one instance keeps its RxNorm cache for its whole lifetime. Throughout the class, Guid.Empty
    /// from a Normalize method means the text has no list entry. Such text goes to the Post*Text
    /// field that follows the structured field, instead of into the structured field itself.
    /// </summary>
    public class RxParseDirectionService : IRxParseDirectionService
    {

        /// <summary>
        /// Parses free-text directions with _regex and returns null unless the whole text fits the
        /// grammar, either directly or as parts joined by "then". Every captured group ends up in
        /// some field of the DTO. The object context is used only to render a later "then" part
        /// through SigTextFromDto.
        /// </summary>
        public RxParseDirectionDto InstructionPrnRouteFromParser(ObjectContext oc, string directions)
        {
            // The pattern separates its groups with single literal spaces, so the text is
            // compacted first. The emptiness test comes after compaction, so input that compacts
            // to nothing also returns null.
            directions = SIGDetail.CompactWhitespaces(directions);

            // Null or empty input has nothing to match.
            if (string.IsNullOrEmpty(directions))
            {
                return null;
            }


            // _regex is anchored with ^ and $ and requires the Dosage and MedicationFrequency
            // groups. So there is at most one match, and it exists only when the whole string fits
            // the group order Action, Dosage, Unit, strength, clarifying text, site, vehicle,
            // Route, Frequency, trigger, Prn, reason, duration, maximum dose and end text.
            MatchCollection matches = _regex.Matches(directions);

            // A single match means the whole text fits the grammar; otherwise the "then" split
            // below is tried.
            if (matches.Count == 1)
            {
                // A group that took no part in the match yields an empty string, not null, so
                // every variable below is a trimmed string. The trims drop the separator spaces
                // the groups capture; for example, Action captures "take " and becomes "take".
                var action = matches[0].Groups["Action"]?.Value?.Trim();
                var dosage = matches[0].Groups["Dosage"]?.Value?.Trim();
                var medicationUnit = matches[0].Groups["MedicationUnit"]?.Value?.Trim();
                var dosageStrengthText = matches[0].Groups["DosageStrengthText"].Value?.Trim();
                var dosageClarifyingFreeText = matches[0].Groups["DosageClarifyingFreeText"].Value?.Trim();
                var siteOfAdministration = matches[0].Groups["SiteOfAdministration"].Value?.Trim();
                var vehicle = matches[0].Groups["Vehicle"].Value?.Trim();
                var medicationRoute = matches[0].Groups["MedicationRoute"]?.Value?.Trim();
                var medicationFrequency = matches[0].Groups["MedicationFrequency"]?.Value?.Trim();
                var medicationTrigger = matches[0].Groups["MedicationTrigger"].Value?.Trim();
                var prn = matches[0].Groups["Prn"]?.Value?.Trim();
                var medicationPRNReason = matches[0].Groups["MedicationPRNReason"]?.Value?.Trim();
                var medicationDuration = matches[0].Groups["MedicationDuration"]?.Value?.Trim();
                var maximumDoseRestrictions = matches[0].Groups["MaximumDoseRestrictions"]?.Value?.Trim();
                var endText = matches[0].Groups["EndText"]?.Value?.Trim();

                // This case-sensitive check merges a daily frequency with a compound trigger.
                // Example: frequency "daily" and trigger "with breakfast and dinner" become the
                // frequency "daily with breakfast and dinner" with no trigger. That phrase has no
                // MedicationFrequency.Normalize case, so below Frequency is null and the whole
                // phrase lands in PostFrequencyText. Without the merge, "daily" would resolve to
                // the qd Guid and the trigger would become post text.
                if (Regex.IsMatch(medicationFrequency, @"^(every day|each day|daily).*$") && Regex.IsMatch(medicationTrigger, @"^.* and .*$"))
                {
                    medicationFrequency += " " + medicationTrigger;
                    medicationTrigger = null;
                }


                // Each part goes to its structured field when its Normalize maps it, otherwise to
                // the following Post*Text field. Strength, clarifying, site and vehicle text
                // always join PostDosageUnitText, and trigger and duration join PostFrequencyText.
                // Trace for "take 2 tablets by mouth twice daily with food as needed for pain for
                // 10 days": Action "take", DosageQuantity "2", DosageUnit "tablets", Route "by
                // mouth", Frequency "twice daily", PostFrequencyText "with food for 10 days", Prn
                // "as needed", PRNReason "for pain". In "place 40 units daily", "place" and "40"
                // have no Normalize case, so they become PostActionText and
                // PostDosageQuantityText.
                RxParseDirectionDto rxParseDirectionDto = new RxParseDirectionDto
                {
                    Action = !Action.Normalize(action).Equals(Guid.Empty) ? action : null,
                    PostActionText = EmptyIsNull(Action.Normalize(action).Equals(Guid.Empty) ? action : null),
                    DosageQuantity = (Dosage.Normalize(dosage) != null ? dosage : null),
                    PostDosageQuantityText = EmptyIsNull(Dosage.Normalize(dosage) != null ? null : dosage),
                    DosageUnit = !MedicationUnit.Normalize(medicationUnit).Equals(Guid.Empty) ? medicationUnit : null,
                    PostDosageUnitText = EmptyIsNull((((MedicationUnit.Normalize(medicationUnit).Equals(Guid.Empty) ? medicationUnit : null) + " ").TrimStart() +
                                                     ((!string.IsNullOrEmpty(dosageStrengthText) ? dosageStrengthText : null) + " ").TrimStart() +
                                                     ((!string.IsNullOrEmpty(dosageClarifyingFreeText) ? dosageClarifyingFreeText : null) + " ").TrimStart() +
                                                     ((!string.IsNullOrEmpty(siteOfAdministration) ? siteOfAdministration : null) + " ").TrimStart() +
                                                     (!string.IsNullOrEmpty(vehicle) ? vehicle : null)).Trim()),
                    Route = !MedicationRoute.Normalize(medicationRoute).Equals(Guid.Empty) ? medicationRoute : null,
                    PostRouteText = EmptyIsNull(MedicationRoute.Normalize(medicationRoute).Equals(Guid.Empty) ? medicationRoute.Trim() : null),
                    Frequency = !MedicationFrequency.Normalize(medicationFrequency).Equals(Guid.Empty) ? medicationFrequency : null,
                    PostFrequencyText = EmptyIsNull((((MedicationFrequency.Normalize(medicationFrequency).Equals(Guid.Empty) ? medicationFrequency : null) + " ").TrimStart() +
                                                     ((!string.IsNullOrEmpty(medicationTrigger) ? medicationTrigger : null) + " ").TrimStart() +
                                                     (!string.IsNullOrEmpty(medicationDuration) ? medicationDuration : null)).Trim()),
                    Prn = EmptyIsNull(prn),

                    PRNReason = EmptyIsNull(medicationPRNReason),

                    EndText = EmptyIsNull((maximumDoseRestrictions + endText).Trim()),
                    NormalizedActionUid = Action.Normalize(action),
                    NormalizedDosageQuantity = Dosage.Normalize(dosage),
                    NormalizedDosageUnitUid = MedicationUnit.Normalize(medicationUnit),
                    NormalizedRouteUid = MedicationRoute.Normalize(medicationRoute),
                    NormalizedFrequencyUid = MedicationFrequency.Normalize(medicationFrequency),
                    NormalizedIsPrn = !string.IsNullOrEmpty(matches[0].Groups["Prn"].Value),
                    NormalizedPRNReasonUid = MedicationPRNReason.Normalize(medicationPRNReason),


                };
                // On this path StartText, PostPrnText and NumberOfDays stay unset. Prn and
                // PRNReason are copied as matched, so a reason such as "for sleep" keeps its text
                // while NormalizedPRNReasonUid is empty.
                return rxParseDirectionDto;

            }

            // When the whole text does not fit, it is split at the first "then" that is preceded
            // by a space and optionally by commas or semicolons; the search ignores case. In "x,
            // then y" the match is ", then ", starting at the comma, so the comma is dropped from
            // both halves.
            Match match = Regex.Match(directions, "[,;]* THEN ", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // A match at the very start leaves no first half to parse.
                if (match.Index == 0)
                {
                    return null;
                }

                // Nothing after "then " leaves no second half to parse.
                if (match.Index + match.Length >= directions.Length)
                {
                    return null;
                }

                // Both halves exclude the separator itself.
                string part1 = directions.Substring(0, match.Index);
                string part2 = directions.Substring(match.Index + match.Length);

                // Because the split is at the first occurrence, the first half holds no further
                // separator and must fit the grammar on its own. The second half may split again
                // through this same recursion, so "a then b then c" nests to the right.
                RxParseDirectionDto dto1 = InstructionPrnRouteFromParser(oc, part1);
                if (dto1 == null)
                {
                    return null;
                }

                // If either half fails, the whole text fails; there is no partial result.
                RxParseDirectionDto dto2 = InstructionPrnRouteFromParser(oc, part2);
                if (dto2 == null)
                {
                    return null;
                }

                // The first step's quantity, with the normalized form preferred, is folded into
                // PostDosageQuantityText and the structured quantity is cleared, so callers write
                // no structured dose for a multi-step sig. Example: "take 2 tablets daily for 3
                // days, then take 1 tablet daily" leaves dto1 with PostDosageQuantityText "2" and
                // both quantity fields null.
                dto1.PostDosageQuantityText = (((!string.IsNullOrEmpty(dto1.NormalizedDosageQuantity) ? dto1.NormalizedDosageQuantity : dto1.DosageQuantity) + " ").TrimStart() + dto1.PostDosageQuantityText).TrimEnd();
                dto1.DosageQuantity = null;
                dto1.NormalizedDosageQuantity = null;
                // The second step is rendered to display text and appended after " then ". When
                // dto1 had no EndText the result starts with "then", because the trims remove the
                // leading space. No structured field of dto2 is kept.
                dto1.EndText = (dto1.EndText + " then " + SigTextFromDto(oc, dto2)).TrimEnd().TrimStart().Trim();

                return dto1;
            }


            // There was neither a full match nor a usable split.
            // UpdateSigwriterResultsDtoForLegacyHxImport treats this null as a cue to try the
            // medication-history lookup.
            return null;
        }


        /// <summary>
        /// Lowercases and trims the sig-level clarifying free text; null passes through unchanged.
        /// </summary>
        private string ClarifyingTextTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            return s;
        }


        /// <summary>
        /// Builds a DTO from the first Sig of a structured SCRIPT medication; Sigs after the first
        /// are never read here. Each instruction becomes a temporary DTO through the SS helpers.
        /// The first one with content becomes the result, and later ones are rendered to text and
        /// appended to its EndText behind the first multiple-instruction modifier. DaysSupply then
        /// sets NumberOfDays, and FuzzyFilter may still reject the whole result.
        /// </summary>
        public RxParseDirectionDto InstructionStructuredSIGFromParser(ObjectContext oc, RxMedication rxMedication)
        {
            // The guards return null for a null medication, a null or empty Sig array, or a first
            // Sig without instructions.
            if (rxMedication == null)
            {
                return null;
            }

            if (rxMedication.Sig == null)
            {
                return null;
            }

            if (rxMedication.Sig.Length == 0)
            {
                return null;
            }

            if (rxMedication.Sig[0].Instructions == null)
            {
                return null;
            }

            if (rxMedication.Sig[0].Instructions.Length == 0)
            {
                return null;
            }


            // Stays null until an instruction produces content; it then holds that first
            // instruction, and later instructions are merged into it.
            RxParseDirectionDto dto = null;

            // Instructions are processed in array order, which is also the order of their text in
            // the merged EndText.
            foreach (RxMedication.RxSig.RxInstruction instruction in rxMedication.Sig[0].Instructions)
            {
                // Every field is filled from its helper's tuple. Each helper is called once per
                // tuple element, and each call recomputes the result from the instruction,
                // including its list lookups.
                RxParseDirectionDto temp = new RxParseDirectionDto();

                // SSAction returns (recognized text, action Guid, unrecognized text). When
                // DoseDeliveryMethod has text, exactly one of the two texts is set.
                temp.Action = SSAction(instruction).Item1;
                temp.NormalizedActionUid = SSAction(instruction).Item2;
                temp.PostActionText = SSAction(instruction).Item3;

                // SSDosageQuantity returns (raw quantity, normalized quantity, post text); the raw
                // and normalized values are either both set or both null.
                temp.DosageQuantity = SSDosageQuantity(instruction).Item1;
                temp.NormalizedDosageQuantity = SSDosageQuantity(instruction).Item2;
                temp.PostDosageQuantityText = SSDosageQuantity(instruction).Item3;

                // SSDosageUnit returns (unit display name, unit Guid, leftover text such as dose
                // clarifying free text).
                temp.DosageUnit = SSDosageUnit(oc, instruction).Item1;
                temp.NormalizedDosageUnitUid = SSDosageUnit(oc, instruction).Item2;
                temp.PostDosageUnitText = SSDosageUnit(oc, instruction).Item3;

                // Order matters here. SSRoute receives the post-dosage-unit text from SSDosageUnit
                // and returns it as Item4, possibly extended with site-of-administration text. The
                // calls for Item1 to Item3 must run before temp.PostDosageUnitText is overwritten
                // with Item4; otherwise they would be computed from the already extended text.
                temp.Route = SSRoute(oc, instruction, temp.PostDosageUnitText).Item1;
                temp.NormalizedRouteUid = SSRoute(oc, instruction, temp.PostDosageUnitText).Item2;
                temp.PostRouteText = SSRoute(oc, instruction, temp.PostDosageUnitText).Item3;
                // Replaces the unit leftover with SSRoute's version, which may carry appended site
                // text such as "into each nostril".
                temp.PostDosageUnitText = SSRoute(oc, instruction, temp.PostDosageUnitText).Item4;

                // SSFrequency returns (frequency display text, frequency Guid, leftover timing
                // text, treatment-period value); the fourth element fills NumberOfDays.
                temp.Frequency = SSFrequency(oc, instruction).Item1;
                temp.NormalizedFrequencyUid = SSFrequency(oc, instruction).Item2;
                temp.PostFrequencyText = SSFrequency(oc, instruction).Item3;
                temp.NumberOfDays = SSFrequency(oc, instruction).Item4;

                // SSPrn returns (PRN phrase, "for ..." reason, PRN flag, reason Guid, unmatched
                // precursor text); the fifth element seeds EndText.
                temp.Prn = SSPrn(instruction).Item1;
                temp.PRNReason = SSPrn(instruction).Item2;
                temp.NormalizedIsPrn = SSPrn(instruction).Item3;
                temp.NormalizedPRNReasonUid = SSPrn(instruction).Item4;
                temp.EndText = SSPrn(instruction).Item5;

                // Sig-level clarifying text is lowercased and added to each instruction's EndText;
                // the trims drop the separating space when EndText was null. Because this runs
                // before the content check, clarifying text alone is enough to keep an
                // instruction.
                string clarifyingFreeText = ClarifyingTextTranslation(rxMedication.Sig[0].ClarifyingFreeText);
                if (!string.IsNullOrEmpty(clarifyingFreeText))
                {
                    temp.EndText = (temp.EndText + " " + clarifyingFreeText).TrimStart().TrimEnd();
                }

                // Maximum dose restrictions of the first Sig are also added to each instruction's
                // EndText. Trace for value 8, form "Tablet", duration 24 and unit "Hours",
                // starting from EndText "as directed": "as directed. do not exceed a total of 8
                // tablet in 24 hours", where "tablet" becomes the list unit's Name when the lookup
                // finds one. With a null EndText the text starts with ". do not exceed".
                if (rxMedication.Sig[0].MaximumDoseRestriction != null)
                {
                    foreach (RxMedication.RxSig.RxMaximumDoseRestriction maximumDoseRestriction in rxMedication.Sig[0].MaximumDoseRestriction)
                    {
                        if (maximumDoseRestriction.MaximumDoseRestrictionNumericValue != null)
                        {
                            temp.EndText = (temp.EndText == null ? "" : temp.EndText.Trim()) + ". do not exceed a total of " + maximumDoseRestriction.MaximumDoseRestrictionNumericValue;
                        }
                        if (maximumDoseRestriction.MaximumDoseRestrictionForm != null)
                        {
                            // The form text is lowercased so MedicationUnit.Normalize can map it;
                            // a form it cannot map is appended as given, lowercased.
                            string unit = DosageUnitTranslation(maximumDoseRestriction.MaximumDoseRestrictionForm.Text);

                            if (!MedicationUnit.Normalize(unit).Equals(Guid.Empty))
                            {
                                ListMedicationUnit medicationUnit = new ListMedicationUnitFactory(oc).FindObject(MedicationUnit.Normalize(unit));
                                if (medicationUnit != null)
                                {
                                    unit = medicationUnit.Name;
                                }
                            }

                            // Parts whose value is null are skipped by their if, so each present
                            // part adds one space and its text.
                            temp.EndText = (temp.EndText == null ? "" : temp.EndText.TrimStart()) + " " + unit;
                        }
                        if (maximumDoseRestriction.MaximumDoseRestrictionDurationValue != null)
                        {
                            temp.EndText = (temp.EndText == null ? "" : temp.EndText.TrimStart()) + " in " + DosageUnitTranslation(maximumDoseRestriction.MaximumDoseRestrictionDurationValue);
                        }
                        if (maximumDoseRestriction.MaximumDoseRestrictionDurationUnit != null)
                        {
                            temp.EndText = (temp.EndText == null ? "" : temp.EndText.TrimStart()) + " " + DosageUnitTranslation(maximumDoseRestriction.MaximumDoseRestrictionDurationUnit.Text);
                        }
                    }
                }

                // The instruction counts only if at least one field carries something. An
                // instruction that yields nothing is skipped entirely and is not joined with a
                // modifier.
                if (!string.IsNullOrEmpty(temp.StartText)
                    || !string.IsNullOrEmpty(temp.Action)
                    || !temp.NormalizedActionUid.Equals(Guid.Empty)
                    || !string.IsNullOrEmpty(temp.PostActionText)
                    || !string.IsNullOrEmpty(temp.DosageQuantity)
                    || !string.IsNullOrEmpty(temp.NormalizedDosageQuantity)
                    || !string.IsNullOrEmpty(temp.PostDosageQuantityText)
                    || !string.IsNullOrEmpty(temp.DosageUnit)
                    || !temp.NormalizedDosageUnitUid.Equals(Guid.Empty)
                    || !string.IsNullOrEmpty(temp.PostDosageUnitText)

                    || !string.IsNullOrEmpty(temp.Route)
                    || !temp.NormalizedRouteUid.Equals(Guid.Empty)
                    || !string.IsNullOrEmpty(temp.PostRouteText)

                    || !string.IsNullOrEmpty(temp.Frequency)
                    || !temp.NormalizedFrequencyUid.Equals(Guid.Empty)
                    || !string.IsNullOrEmpty(temp.PostFrequencyText)

                    || !string.IsNullOrEmpty(temp.Prn)
                    || !string.IsNullOrEmpty(temp.PRNReason)
                    || temp.NormalizedIsPrn
                    || !temp.NormalizedPRNReasonUid.Equals(Guid.Empty)
                    || !string.IsNullOrEmpty(temp.PostPrnText)

                    || !string.IsNullOrEmpty(temp.EndText))
                {
                    // The first instruction with content becomes the result object itself.
                    if (dto == null)
                    {
                        dto = temp;
                    }
                    else
                    {
                        // Once a second instruction is merged, the first instruction's
                        // treatment-period count is dropped; only DaysSupply below can set
                        // NumberOfDays again.
                        if (dto.NumberOfDays != null)
                        {
                            dto.NumberOfDays = null;
                        }

                        // If the first instruction resolved to a frequency Guid, its dosage
                        // quantity (normalized form first) moves into PostDosageQuantityText and
                        // both quantity fields are cleared. For example, quantity "2" with no post
                        // text gives post text "2". After the first merge these fields are null,
                        // so later merges change nothing here.
                        if (!dto.NormalizedFrequencyUid.Equals(Guid.Empty))
                        {
                            if (!string.IsNullOrEmpty(dto.NormalizedDosageQuantity))
                            {
                                dto.PostDosageQuantityText = (dto.PostDosageQuantityText + " " + dto.NormalizedDosageQuantity).Trim();
                                dto.DosageQuantity = null;
                                dto.NormalizedDosageQuantity = null;
                            }
                            else if (!string.IsNullOrEmpty(dto.DosageQuantity))
                            {
                                dto.PostDosageQuantityText = (dto.PostDosageQuantityText + " " + dto.DosageQuantity).Trim();
                                dto.DosageQuantity = null;
                                dto.NormalizedDosageQuantity = null;
                            }
                        }

                        // Every later instruction uses the first modifier entry, lowercased and
                        // with a trailing space, so "THEN" becomes "then "; an empty array gives
                        // an empty string.
                        string MultipleInstructionModifier = ((rxMedication.Sig[0].MultipleInstructionModifier.Length != 0 ? rxMedication.Sig[0].MultipleInstructionModifier[0] : "") + " ").TrimStart().ToLower();
                        // The later instruction is rendered through SigTextFromDto and appended to
                        // the first one's EndText, so only the first instruction stays structured.
                        dto.EndText = (dto.EndText + " " + MultipleInstructionModifier + SigTextFromDto(oc, temp)).TrimEnd().TrimStart().Trim();
                    }
                }
            }

            // DaysSupply overrides NumberOfDays whenever it parses as an integer. "30" gives 30,
            // while "30.5" leaves the value from the instructions, which is null after a merge.
            if (dto != null && rxMedication.DaysSupply != null)
            {
                if (int.TryParse(rxMedication.DaysSupply, out int i))
                {
                    dto.NumberOfDays = i;
                }
            }

            // FuzzyFilter returns dto or null, and a null dto passes through as null.
            return FuzzyFilter(dto, rxMedication);
        }

        /// <summary>
        /// Finds the most recently modified medication-history detail whose SigTextDirection
        /// matches the directions, rebuilds its SCRIPT message from the stored XML, and parses the
        /// structured sig of the first medication. It returns null when nothing matches, when
        /// either XML is empty, when the medication XML lacks the "&lt;Instruction&gt;" text, when
        /// the response has another DatatypesVersion, or on any exception while parsing.
        /// </summary>
        public RxParseDirectionDto InstructionStructuredSIGFromMedHx(ObjectContext oc, string directions)
        {
            if (string.IsNullOrEmpty(directions))
            {
                return null;
            }

            
            // The condition compares SigTextDirection with the raw directions text; how the
            // comparison is made is left to DynamicQualifier.
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("SigTextDirection", directions);

            // Rows are sorted newest first by LastModifiedDate with a fetch limit of one, so only
            // the latest row is examined. The fetch sits outside the try below, so a failure here
            // still reaches the caller.
            var list = new FetchSpecification<eRxMedicationHistoryDetail>(oc)
            {
                Qualifier = qualifier.Qualifer,
                SortOrderings = new[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) },
                FetchLimit = 1
            }.GetObjects();

            // No matching history row means there is nothing to rebuild.
            if (!list.Any())
            {
                return null;
            }
            eRxMedicationHistoryDetail medicationHistory = list[0];

            try
            {
                if (medicationHistory == null)
                {
                    return null;
                }

                // Both the dispensed-medication XML and the response XML are needed to rebuild the
                // message.
                if (string.IsNullOrEmpty(medicationHistory.MedicationXML))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(medicationHistory.BenefitsXML))
                {
                    return null;
                }

                // This is a plain substring test: a record whose medication XML lacks the literal
                // "<Instruction>" tag is treated as having no structured sig.
                if (medicationHistory.MedicationXML.Contains("<Instruction>"))
                {
                    XmlDocument xmlDocument1 = new XmlDocument();
                    XmlDocument xmlDocument2 = new XmlDocument();

                    xmlDocument1.LoadXml(medicationHistory.MedicationXML);
                    // The default namespace declaration is removed from the response XML so that
                    // the unqualified XPath below can find RxHistoryResponse. The medication XML
                    // is queried without any stripping.
                    xmlDocument2.LoadXml(medicationHistory.BenefitsXML.Replace(" xmlns=\"http://www.ncpdp.org/schema/SCRIPT\"", ""));

                    XmlNode medicationDispensed = xmlDocument1.SelectSingleNode($"/MedicationDispensed");
                    XmlNode rxHistoryResponse = xmlDocument2.SelectSingleNode($"/RxHistoryResponse");

                    // Only responses carrying this exact DatatypesVersion attribute are mapped;
                    // any other version falls through to null.
                    if (xmlDocument2.SelectSingleNode($"/RxHistoryResponse[@DatatypesVersion='20170715']") != null)
                    {
                        // The string that eRxMedicationHxItemV6R1.ReconstructMessage builds from
                        // the two nodes is deserialized into MessageType and then mapped to the
                        // RxMessage model.
                        MessageType messageType = XElementObjectSerializer.FromXmlString<MessageType>(eRxMedicationHxItemV6R1.ReconstructMessage(rxHistoryResponse, medicationDispensed));

                        var rxMessage = V2017071RxMap.RxMessageMapFromNCPDP<RxHistoryResponse>.MapToRxMessage(messageType);
                        // Only the first medication of the message is parsed. An empty medication
                        // array throws, and the catch turns that into null. A null anywhere in the
                        // chain gives a null rxMedication, for which the parser returns null.
                        var rxMedication = rxMessage?.Body?.RxMedication?[0];

                        // The history row's own Context is used for the list lookups, not the oc
                        // argument.
                        return InstructionStructuredSIGFromParser(medicationHistory.Context, rxMedication);
                    }

                }
            }
            catch
            {
                // Every exception from XML loading, deserialization, mapping or parsing becomes
                // null, so the caller cannot tell a malformed record from a record without a sig.
                return null;
            }

            return null;
        }

        /// <summary>
        /// Keeps dto only when all of these hold: it has dosage or frequency content; the
        /// medication has exactly one Sig, with no sig-level indication and no sequence position
        /// number; and no instruction uses dose calculation, a delivery method modifier, a vehicle,
        /// a dosing constraint, variable dosing or a measured indication. Any failing check returns
        /// null.
        /// </summary>
        private RxParseDirectionDto FuzzyFilter(RxParseDirectionDto dto, RxMedication rxMedication)
        {
            if (dto == null)
            {
                return null;
            }

            if (rxMedication == null)
            {
                return null;
            }

            // At least one of DosageQuantity, PostDosageQuantityText, Frequency or
            // PostFrequencyText must be set; a result with only action, unit, route or PRN data is
            // dropped.
            if (string.IsNullOrEmpty(dto.DosageQuantity) && string.IsNullOrEmpty(dto.PostDosageQuantityText) && string.IsNullOrEmpty(dto.Frequency) && string.IsNullOrEmpty(dto.PostFrequencyText))
            {
                return null;
            }

            if (rxMedication.Sig == null)
            {
                return null;
            }

            // More than one Sig rejects the result, even though only the first Sig was parsed.
            if (rxMedication.Sig.Length != 1)
            {
                return null;
            }

            if (rxMedication.Sig[0].IndicationForUse != null)
            {
                return null;
            }

            if (rxMedication.Sig[0].SigSequencePositionNumber != null)
            {
                return null;
            }

            if (rxMedication.Sig[0].Instructions == null)
            {
                return null;
            }

            // Every instruction is checked, including ones the parser skipped as empty.
            foreach (RxMedication.RxSig.RxInstruction instruction in rxMedication.Sig[0].Instructions)
            {
                if (instruction.DoseAdministration != null)
                {
                    if (instruction.DoseAdministration.DoseCalculation != null)
                    {
                        return null;
                    }

                    if (instruction.DoseAdministration.DoseDeliveryMethodModifier != null)
                    {
                        return null;
                    }

                    if (instruction.DoseAdministration.Vehicle != null)
                    {
                        return null;
                    }
                }

                if (instruction.TimingAndDuration != null)
                {
                    foreach (RxMedication.RxTimingAndDuration timing in instruction.TimingAndDuration)
                    {
                        if (timing.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.DosingConstraint)
                        {
                            return null;
                        }

                        if (timing.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.DoseForVariableDosing)
                        {
                            return null;
                        }
                    }
                }

                if (instruction.IndicationForUse != null)
                {
                    foreach (RxMedication.RxSig.RxIndicationForUse indication in instruction.IndicationForUse)
                    {
                        if (indication.IndicationValue != null)
                        {
                            // An indication is rejected when it has at least one non-null value
                            // together with a value unit. Values without a unit, or a unit without
                            // values, pass this particular test.
                            if (indication.IndicationValue.Where(t => t != null).Count() > 0 && indication.IndicationValueUnit != null)
                            {
                                return null;
                            }
                        }

                        if (indication.IndicationValueUnitOfMeasure != null)
                        {
                            return null;
                        }

                        if (indication.IndicationVariableModifier != null)
                        {
                            return null;
                        }

                    }
                }
            }


            // All checks passed, and the same dto instance is returned.
            return dto;
        }

        /// <summary>
        /// Writes a parsed DTO onto a MedicationSIG and its first SIG detail. When the DTO renders
        /// to non-empty text, each list-backed field is set through its Set* method if its Guid
        /// resolves, and from raw text otherwise; route and PRN data go on the medication itself.
        /// Without a DTO, the raw directions become the start text. It also fills the RxNorm code
        /// and qualifier from FDB_MEDID, caching each pair it finds in medid2RxNormCode.
        /// </summary>
        public void UpdateMedicationSIGForHxImport(MedicationSIG medication, RxParseDirectionDto dto, string directions)
        {
            if (medication == null)
            {
                return;
            }

            if (medication.FirstSIGDetail == null)
            {
                return;
            }

            SIGDetail firstSigDetail = medication?.FirstSIGDetail;

            if (dto != null)
            {
                // Rendering is done first and acts as a gate: if the DTO renders to empty text,
                // nothing is changed at all.
                string sigText = SigTextFromDto(medication.Context, dto, out string xmlSig);

                if (medication != null && firstSigDetail != null && !string.IsNullOrEmpty(sigText))
                {
                    // Each list entry is looked up only for a non-empty Guid; a null result makes
                    // the code below fall back to the DTO's raw text.
                    ListMedicationAction medicationAction = !dto.NormalizedActionUid.Equals(Guid.Empty) ? new ListMedicationActionFactory(medication.Context).FindObject(dto.NormalizedActionUid) : null;
                    ListMedicationUnit medicationUnit = !dto.NormalizedDosageUnitUid.Equals(Guid.Empty) ? new ListMedicationUnitFactory(medication.Context).FindObject(dto.NormalizedDosageUnitUid) : null;
                    ListMedicationRoute medicationRoute = !dto.NormalizedRouteUid.Equals(Guid.Empty) ? new ListMedicationRouteFactory(medication.Context).FindObject(dto.NormalizedRouteUid) : null;
                    ListMedicationFrequency medicationFrequency = !dto.NormalizedFrequencyUid.Equals(Guid.Empty) ? new ListMedicationFrequencyFactory(medication.Context).FindObject(dto.NormalizedFrequencyUid) : null;
                    ListMedicationPRNReason medicationPRNReason = !dto.NormalizedPRNReasonUid.Equals(Guid.Empty) ? new ListMedicationPRNReasonFactory(medication.Context).FindObject(dto.NormalizedPRNReasonUid) : null;


                    // SetAction stores the list entry; the raw-text branch trims the text and may
                    // store null.
                    if (medicationAction != null)
                    {
                        firstSigDetail.SetAction(medicationAction);
                    }
                    else
                    {
                        firstSigDetail.Action = dto.Action?.Trim();
                    }
                    // The normalized quantity wins over the raw one, so raw "two (2)" is stored as
                    // "2".
                    firstSigDetail.DosageQuantity = (dto.NormalizedDosageQuantity != null ? dto.NormalizedDosageQuantity : dto.DosageQuantity)?.Trim();


                    if (medicationUnit != null)
                    {
                        firstSigDetail.SetDosageUnit(medicationUnit);
                    }
                    else
                    {
                        firstSigDetail.DosageUnit = dto.DosageUnit?.Trim();
                    }


                    // Route is stored on the medication, not on the SIG detail as action, unit and
                    // frequency are.
                    if (medicationRoute != null)
                    {
                        medication.SetRoute(medicationRoute);
                    }
                    else
                    {
                        medication.Route = dto.Route?.Trim();
                    }


                    if (medicationFrequency != null)
                    {
                        firstSigDetail.SetFrequency(medicationFrequency);
                    }
                    else
                    {
                        firstSigDetail.Frequency = dto.Frequency?.Trim();
                    }

                    // In this branch IsPRN is always overwritten. The PRN reason Guid is written
                    // only when the DTO is PRN; otherwise the existing MedicationPRNReasonUid
                    // stays as it was and the reason text goes into the end text below.
                    medication.IsPRN = dto.NormalizedIsPrn;

                    if (dto.NormalizedIsPrn)
                    {
                        medication.MedicationPRNReasonUid = dto.NormalizedPRNReasonUid;
                    }


                    // The SIG quantity unit of measure is filled only when it is still empty:
                    // first from LookupSIGQuantityUnitOfMeasure, then from the dosage unit.
                    if (medication.SIGQuantityUnitOfMeasureUid.Equals(Guid.Empty))
                    {
                        medication.SIGQuantityUnitOfMeasureUid = medication.LookupSIGQuantityUnitOfMeasure;


                        // The fallback covers five dosage units: tablets, capsules, suppository,
                        // grams and milliliters. Any other unit leaves the value empty.
                        if (medication.SIGQuantityUnitOfMeasureUid.Equals(Guid.Empty))
                        {
                            if (dto.NormalizedDosageUnitUid.Equals(SystemGuid.MedicationUnit_Tablets))
                            {
                                medication.SIGQuantityUnitOfMeasureUid = SystemGuid.SIGQtyUOM_Tablet;
                            }
                            else if (dto.NormalizedDosageUnitUid.Equals(SystemGuid.MedicationUnit_Capsules))
                            {
                                medication.SIGQuantityUnitOfMeasureUid = SystemGuid.SIGQtyUOM_Capsule;
                            }
                            else if (dto.NormalizedDosageUnitUid.Equals(SystemGuid.MedicationUnit_Suppository))
                            {
                                medication.SIGQuantityUnitOfMeasureUid = SystemGuid.SIGQtyUOM_Suppository;
                            }
                            else if (dto.NormalizedDosageUnitUid.Equals(SystemGuid.MedicationUnit_Grams))
                            {
                                medication.SIGQuantityUnitOfMeasureUid = SystemGuid.SIGQtyUOM_Gram;
                            }
                            else if (dto.NormalizedDosageUnitUid.Equals(SystemGuid.MedicationUnit_Milliliters))
                            {
                                medication.SIGQuantityUnitOfMeasureUid = SystemGuid.SIGQtyUOM_Milliliter;
                            }
                        }

                    }

                    // Stores the free-text pieces in the same order in which SigTextFromDto passes
                    // them to CalculateDirections. A reason that is not PRN (list name preferred
                    // over raw text) is placed before EndText, so reason "for sleep" and EndText
                    // "with water" give "for sleep with water".
                    firstSigDetail.SetSigText(dto.StartText?.Trim(), dto.PostActionText?.Trim(),
                                                       dto.PostDosageQuantityText?.Trim(),
                                                       dto.PostDosageUnitText?.Trim(),
                                                       dto.PostRouteText?.Trim(),
                                                       dto.PostFrequencyText?.Trim(),
                                                       dto.PostPrnText?.Trim(),
                                                       ((dto.NormalizedIsPrn ? null : medicationPRNReason?.Name ?? dto.PRNReason) + " " + dto.EndText).Trim(), null);



                    // A zero FDB_MEDID skips the RxNorm fill.
                    if (medication.FDB_MEDID != 0)
                    {
                        // A cached pair is reused for the same FDB_MEDID for as long as this
                        // service instance lives.
                        if (medid2RxNormCode.ContainsKey(medication.FDB_MEDID))
                        {
                            medication.RXNORMCode = medid2RxNormCode[medication.FDB_MEDID].Item1;
                            medication.RXNORMQualifier = medid2RxNormCode[medication.FDB_MEDID].Item2;
                        }
                        else
                        {
                            // Queries the FindDispensableDrug view for the MEDID through the
                            // LoadViewFindDispensable fetch; only the first row is used.
                            IEntityObjectList<ViewFindDispensable> list = new ViewFindDispensableFactory(medication.Context).FetchEntityList("LoadViewFindDispensable", "@viewName", "FindDispensableDrug", "@medid", medication.FDB_MEDID);

                            if (list != null)
                            {
                                if (list.Count > 0)
                                {
                                    // Only found pairs are cached. A MEDID with no rows is queried
                                    // again on each call, and its RxNorm fields stay unchanged.
                                    medid2RxNormCode.Add(medication.FDB_MEDID, new Tuple<string, string>(list[0].RXNORMCode, list[0].RXNORMQualifier));
                                    medication.RXNORMCode = medid2RxNormCode[medication.FDB_MEDID].Item1;
                                    medication.RXNORMQualifier = medid2RxNormCode[medication.FDB_MEDID].Item2;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a DTO, when directions text exists, action, quantity, unit, route and
                // frequency are cleared and the whole trimmed text is stored as start text. The
                // PRN flag, the PRN reason and the RxNorm fields are left alone.
                if (firstSigDetail != null && !string.IsNullOrEmpty(directions))
                {
                    firstSigDetail.Action = null;
                    firstSigDetail.DosageQuantity = null;
                    firstSigDetail.DosageUnit = null;
                    medication.Route = null;
                    firstSigDetail.Frequency = null;

                    // Only the first text slot carries the directions; every other slot is null.
                    firstSigDetail.SetSigText(directions?.Trim(),
                                              null,
                                              null,
                                              null,
                                              null,
                                              null,
                                              null,
                                              null, null);
                }


            }
        }

        /// <summary>
        /// Fills a SigwriterResultsDto for a medication whose SIG detail has no action, dosage or
        /// PRN data, by re-parsing its legacy free text. It classifies the record as a history
        /// import or a refill, picks the text to parse, tries the free-text parser and then the
        /// medication-history lookup, and maps the resolved list entries into the result. In every
        /// other case the input dto is returned untouched, and it may be null.
        /// </summary>
        public AppService.Core.Models.Medication.SigwriterResultsDto UpdateSigwriterResultsDtoForLegacyHxImport(AppService.Core.Models.Medication.SigwriterResultsDto dto, MedicationSIG medication, bool isAdded)
        {
            if (medication == null)
            {
                return dto;
            }

            // Nothing is done unless isAdded is true.
            if (!isAdded)
            {
                return dto;
            }

            if (medication.FirstSIGDetail == null)
            {
                return dto;
            }

            // A SIG detail that already has an action, a dosage quantity, a PRN flag or a PRN
            // reason is left as it is.
            if (!string.IsNullOrEmpty(medication.FirstSIGDetail.Action))
            {
                return dto;
            }

            if (!string.IsNullOrEmpty(medication.FirstSIGDetail.DosageQuantity))
            {
                return dto;
            }

            if (medication.IsPRN)
            {
                return dto;
            }

            if (medication.MedicationPRNReasonUid != Guid.Empty)
            {
                return dto;
            }



            // The type starts as None, and each test below runs only while no type has been
            // chosen, so HxImport wins over RxRefill.
            LegacyTypeEnum legacyTypeEnum = LegacyTypeEnum.None;



            if (legacyTypeEnum == LegacyTypeEnum.None)
            {
                // HxImport requires a history source, full text and a name to be present, and
                // neither XML_SIG nor SIGText on the detail.
                if (!string.IsNullOrEmpty(medication.HxSource)
                    && !string.IsNullOrEmpty(medication.FullTextSIG)
                    && !string.IsNullOrEmpty(medication.Name)
                    && string.IsNullOrEmpty(medication.FirstSIGDetail.XML_SIG)
                    && string.IsNullOrEmpty(medication.FirstSIGDetail.SIGText))
                {
                    legacyTypeEnum = LegacyTypeEnum.HxImport;
                }
            }

            // The SigText is built from XML_SIG in both cases; the null-conditional reads below
            // tolerate text boxes that are absent.
            SigText sigText = new SigText(medication.FirstSIGDetail.XML_SIG);

            if (legacyTypeEnum == LegacyTypeEnum.None)
            {
                // RxRefill requires that only the start text box holds text and that every other
                // box, including the variable dosing configuration, is empty.
                if (!string.IsNullOrEmpty(sigText?.tbStartText?.Text)
                        && string.IsNullOrEmpty(sigText?.tbAction?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostAction?.Text)
                        && string.IsNullOrEmpty(sigText?.tbDosage?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostDosage?.Text)
                        && string.IsNullOrEmpty(sigText?.tbUnit?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostUnit?.Text)
                        && string.IsNullOrEmpty(sigText?.tbRoute?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostRoute?.Text)
                        && string.IsNullOrEmpty(sigText?.tbFrequency?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostFrequency?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPrn?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPrnReason?.Text)
                        && string.IsNullOrEmpty(sigText?.tbPostPRN?.Text)
                        && string.IsNullOrEmpty(sigText?.tbEndText?.Text)
                        && string.IsNullOrEmpty(sigText?.tbVariableDosingConfiguration?.Text))
                {
                    legacyTypeEnum = LegacyTypeEnum.RxRefill;
                }
            }

            // Neither type matched, so there is nothing to re-parse.
            if (legacyTypeEnum == LegacyTypeEnum.None)
            {
                return dto;
            }

            // History imports parse the full-text SIG; refills parse the start text box.
            string text = (legacyTypeEnum == LegacyTypeEnum.HxImport) ? medication.FullTextSIG : sigText.tbStartText.Text;

            // Strips a leading medication name. Example: name "Amoxicillin 500 MG" and text
            // "Amoxicillin 500 MG take 1 capsule daily" give "take 1 capsule daily". The length
            // test needs at least two characters after the space that follows the name, so
            // "Amoxicillin 500 MG x" is kept whole.
            if (text.StartsWith(medication.Name + " ") && text.Length > medication.Name.Length + 2)
            {
                text = text.Substring(medication.Name.Length + 1);
            }

            // Text that is just the name has no directions to parse.
            if (text == medication.Name)
            {
                return dto;
            }

            // The free-text grammar is tried first. Only when it fails is the medication-history
            // table searched, using the same stripped text.
            RxParseDirectionDto dtoTemp = InstructionPrnRouteFromParser(medication.Context, text) ?? InstructionStructuredSIGFromMedHx(medication.Context, text);
            // A history import that neither attempt could parse still gets a DTO whose start text
            // is the full, unstripped FullTextSIG; a refill in that case returns dto unchanged.
            if (dtoTemp == null && legacyTypeEnum == LegacyTypeEnum.HxImport)
            {
                dtoTemp = new RxParseDirectionDto() { StartText = medication.FullTextSIG };
            }
            if (dtoTemp != null)
            {
                // These lookups mirror SigTextFromDto; each null result decides below whether raw
                // text has to move into a free-text field.
                ListMedicationAction medicationAction = !dtoTemp.NormalizedActionUid.Equals(Guid.Empty) ? new ListMedicationActionFactory(medication.Context).FindObject(dtoTemp.NormalizedActionUid) : null;
                ListMedicationUnit medicationUnit = !dtoTemp.NormalizedDosageUnitUid.Equals(Guid.Empty) ? new ListMedicationUnitFactory(medication.Context).FindObject(dtoTemp.NormalizedDosageUnitUid) : null;
                ListMedicationFrequency medicationFrequency = !dtoTemp.NormalizedFrequencyUid.Equals(Guid.Empty) ? new ListMedicationFrequencyFactory(medication.Context).FindObject(dtoTemp.NormalizedFrequencyUid) : null;
                ListMedicationPRNReason medicationPRNReason = !dtoTemp.NormalizedPRNReasonUid.Equals(Guid.Empty) ? new ListMedicationPRNReasonFactory(medication.Context).FindObject(dtoTemp.NormalizedPRNReasonUid) : null;
                ListMedicationRoute medicationRoute = !dtoTemp.NormalizedRouteUid.Equals(Guid.Empty) ? new ListMedicationRouteFactory(medication.Context).FindObject(dtoTemp.NormalizedRouteUid) : null;

                // The results DTO carries unit, frequency and route only as list objects. So raw
                // text whose list entry is not found replaces the matching post text; for example,
                // DosageUnit "tablets" with no entry becomes PostDosageUnitText "tablets".
                if (medicationUnit == null && !string.IsNullOrEmpty(dtoTemp.DosageUnit))
                {
                    dtoTemp.PostDosageUnitText = dtoTemp.DosageUnit;
                }


                if (medicationFrequency == null && !string.IsNullOrEmpty(dtoTemp.Frequency))
                {
                    dtoTemp.PostFrequencyText = dtoTemp.Frequency;
                }


                // A PRN reason is moved in front of EndText when it has no list entry or the sig
                // is not PRN, so "for sleep" with a null EndText gives "for sleep".
                if (!string.IsNullOrEmpty(dtoTemp.PRNReason))
                {
                    if (medicationPRNReason == null || !dtoTemp.NormalizedIsPrn)
                    {
                        dtoTemp.EndText = (dtoTemp.PRNReason + " " + dtoTemp.EndText).TrimEnd();
                    }
                }

                if (medicationRoute == null && !string.IsNullOrEmpty(dtoTemp.Route))
                {
                    dtoTemp.PostRouteText = dtoTemp.Route;
                }



                // A null input dto is replaced by a new one and a null Instruction is created, so
                // from here on the returned dto is non-null.
                if (dto == null)
                {
                    dto = new AppService.Core.Models.Medication.SigwriterResultsDto();
                }
                if (dto.Instruction == null)
                {
                    dto.Instruction = new SigwriterResultsDto.InstructionDto();
                }

                // Refills drop the start text, which is the very text just parsed. History imports
                // keep the parser's StartText, which is null unless the fallback DTO was used.
                dto.Instruction.StartText = legacyTypeEnum != LegacyTypeEnum.RxRefill ? dtoTemp.StartText : null;
                // List entities are copied field by field into the AppService list DTOs; an entity
                // that was not found gives null.
                dto.Instruction.Action = medicationAction == null ? null : new AppService.Core.Models.Lists.Medications.MedicationActionDto() { DisplayOrder = medicationAction.DisplayOrder, ExternalID = medicationAction.ExternalID, Id = medicationAction.MedicationActionUid, Name = medicationAction.Name, Notes = medicationAction.Notes };
                // Only the normalized quantity is carried; a raw quantity the parser could not
                // normalize already sits in PostDosageQuantityText.
                dto.Instruction.DosageQuantity = dtoTemp.NormalizedDosageQuantity;
                dto.Instruction.DosageUnit = medicationUnit == null ? null : new AppService.Core.Models.Lists.Medications.MedicationUnitDto() { DisplayOrder = medicationUnit.DisplayOrder, ExternalID = medicationUnit.ExternalID, Id = medicationUnit.MedicationUnitUid, Name = medicationUnit.Name, Notes = medicationUnit.Notes, PatientInstructions = medicationUnit.PatientInstructions, PrescriptionText = medicationUnit.PrescriptionText, ProfessionalInstructions = medicationUnit.ProfessionalInstructions };
                dto.Instruction.EndText = dtoTemp.EndText;
                dto.Instruction.Frequency = medicationFrequency == null ? null : new AppService.Core.Models.Lists.Medications.MedicationFrequencyDto() { DisplayOrder = medicationFrequency.DisplayOrder, DosesPerDay = medicationFrequency.DosesPerDayNull, ExternalID = medicationFrequency.ExternalID, Id = medicationFrequency.MedicationFrequencyUid, Name = medicationFrequency.Name, Notes = medicationFrequency.Notes, NumericValue = medicationFrequency.NumericValueNull, PatientInstructions = medicationFrequency.PatientInstructions };
                dto.Instruction.PostActionText = dtoTemp.PostActionText;
                dto.Instruction.PostDosageQuantityText = dtoTemp.PostDosageQuantityText;
                dto.Instruction.PostDosageUnitText = dtoTemp.PostDosageUnitText;
                dto.Instruction.PostFrequencyText = dtoTemp.PostFrequencyText;
                dto.Instruction.PostPrnText = dtoTemp.PostPrnText;
                dto.Instruction.PostRouteText = dtoTemp.PostRouteText;
                // IsPrn comes from the parse. The PRN reason object is set whenever a list entry
                // was found, even when IsPrn is false.
                dto.IsPrn = dtoTemp.NormalizedIsPrn;
                dto.PrnReason = medicationPRNReason == null ? null : new AppService.Core.Models.Lists.Medications.MedicationPrnReasonDto() { ExternalID = medicationPRNReason.ExternalID, Id = medicationPRNReason.MedicationPRNReasonUid, Name = medicationPRNReason.Name, Notes = medicationPRNReason.Notes, SnomedConceptId = medicationPRNReason.SnomedConceptID };
                dto.Route = medicationRoute == null ? null : new AppService.Core.Models.Lists.Medications.MedicationRouteDto() { DisplayOrder = medicationRoute.DisplayOrder, ExternalID = medicationRoute.ExternalID, Id = medicationRoute.MedicationRouteUid, Name = medicationRoute.Name, Notes = medicationRoute.Notes, PatientInstructions = medicationRoute.PatientInstructions };
            }

            return dto;
        }



        /// <summary>
        /// This overload discards the XML form that is produced alongside the text.
        /// </summary>
        public string SigTextFromDto(ObjectContext oc, RxParseDirectionDto dto)
        {
            string sigText = SigTextFromDto(oc, dto, out string xmlSig);
            return sigText;
        }
        /// <summary>
        /// Renders a DTO to display text with SIGDetail.CalculateDirections and returns the XML
        /// form in sigXml. Each list-backed field is looked up by its Guid and shown by
        /// PatientInstructions, then Name, then the raw DTO text; action uses Name only. dto must
        /// not be null, because its fields are read at once.
        /// </summary>
        public string SigTextFromDto(ObjectContext oc, RxParseDirectionDto dto, out string sigXml)
        {
            // An empty Guid skips the lookup, leaving the raw text as the display value.
            ListMedicationAction medicationAction = !dto.NormalizedActionUid.Equals(Guid.Empty) ? new ListMedicationActionFactory(oc).FindObject(dto.NormalizedActionUid) : null;
            ListMedicationUnit medicationUnit = !dto.NormalizedDosageUnitUid.Equals(Guid.Empty) ? new ListMedicationUnitFactory(oc).FindObject(dto.NormalizedDosageUnitUid) : null;
            ListMedicationRoute medicationRoute = !dto.NormalizedRouteUid.Equals(Guid.Empty) ? new ListMedicationRouteFactory(oc).FindObject(dto.NormalizedRouteUid) : null;
            ListMedicationFrequency medicationFrequency = !dto.NormalizedFrequencyUid.Equals(Guid.Empty) ? new ListMedicationFrequencyFactory(oc).FindObject(dto.NormalizedFrequencyUid) : null;
            ListMedicationPRNReason medicationPRNReason = !dto.NormalizedPRNReasonUid.Equals(Guid.Empty) ? new ListMedicationPRNReasonFactory(oc).FindObject(dto.NormalizedPRNReasonUid) : null;

            // Free-text slots are passed trimmed, and null stays null.
            string pre = dto.StartText?.Trim();
            string postAction = dto.PostActionText?.Trim();
            string postDosageQuantity = dto.PostDosageQuantityText?.Trim();
            string postDosageUnit = dto.PostDosageUnitText?.Trim();
            string postRoute = dto.PostRouteText?.Trim();
            string postFrequency = dto.PostFrequencyText?.Trim();
            string postPrn = dto.PostPrnText?.Trim();
            // When the sig is not PRN, the reason (list name first) leads the end text. When it is
            // PRN, the reason goes in prnReason instead, so it never appears twice. Example: not
            // PRN, reason "for fever" and EndText "max 4 doses" give "for fever max 4 doses".
            string prnPost = ((dto.NormalizedIsPrn ? null : medicationPRNReason?.Name ?? dto.PRNReason) + " " + dto.EndText).Trim();


            string action = (medicationAction?.Name ?? dto.Action)?.Trim();
            // The normalized quantity comes first, so "two (2)" is shown as "2".
            string dosageQuantity = (dto.NormalizedDosageQuantity != null ? dto.NormalizedDosageQuantity : dto.DosageQuantity)?.Trim();
            string dosageUnit = (medicationUnit?.PatientInstructions ?? medicationUnit?.Name ?? dto.DosageUnit)?.Trim();
            string route = (medicationRoute?.PatientInstructions ?? medicationRoute?.Name ?? dto.Route)?.Trim();
            string frequency = (medicationFrequency?.PatientInstructions ?? medicationFrequency?.Name ?? dto.Frequency)?.Trim();

            bool isPRN = dto.NormalizedIsPrn;
            // Reason text is given only for a PRN sig.
            string prnReason = (isPRN ? medicationPRNReason?.Name ?? dto.PRNReason : null)?.Trim();

            // The argument after frequency is always null here.
            string result = SIGDetail.CalculateDirections(pre, postAction, postDosageQuantity, postDosageUnit, postRoute, postFrequency, postPrn, prnPost,
                                  action, dosageQuantity, dosageUnit, route, frequency,
                                                        null,
                                                        isPRN, prnReason, out sigXml);

            return result;
        }


        /// <summary>
        /// Lowercases and trims; null passes through.
        /// </summary>
        private string ActionTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            return s;
        }
        /// <summary>
        /// Maps the dose delivery method text to (recognized action text, action Guid, leftover
        /// text). "Take" gives ("take", the Take Guid, null). "Place" has no Action.Normalize case
        /// and gives (null, Guid.Empty, "place"). A null instruction, dose administration or
        /// delivery method, or empty text, gives nulls and Guid.Empty.
        /// </summary>
        private (string, Guid, string) SSAction(RxMedication.RxSig.RxInstruction instruction)
        {
            if (instruction == null)
            {
                return (null, Guid.Empty, null);
            }

            if (instruction.DoseAdministration == null)
            {
                return (null, Guid.Empty, null);
            }

            if (instruction.DoseAdministration.DoseDeliveryMethod == null)
            {
                return (null, Guid.Empty, null);
            }


            string s = ActionTranslation(instruction.DoseAdministration.DoseDeliveryMethod.Text);
            if (!string.IsNullOrEmpty(s))
            {
                if (!Action.Normalize(s).Equals(Guid.Empty))
                {
                    return (s, Action.Normalize(s), null);
                }
                else
                {
                    return (null, Guid.Empty, s);
                }
            }

            return (null, Guid.Empty, null);
        }


        /// <summary>
        /// Lowercases and trims; null passes through.
        /// </summary>
        private string DosageQuantityTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            return s;
        }
        /// <summary>
        /// Builds the quantity from the first Dosage entry and returns (raw quantity, normalized
        /// quantity, post text), using the DoseAmount text as the clarifying part. A recognized
        /// quantity keeps the clarifying text separate; an unrecognized quantity is joined with it
        /// into the post text.
        /// </summary>
        private (string, string, string) SSDosageQuantity(RxMedication.RxSig.RxInstruction instruction)
        {
            if (instruction == null)
            {
                return (null, null, null);
            }

            if (instruction.DoseAdministration == null)
            {
                return (null, null, null);
            }

            if (instruction.DoseAdministration.Dosage == null)
            {
                return (null, null, null);
            }

            if (instruction.DoseAdministration.Dosage.Length == 0)
            {
                return (null, null, null);
            }



            string dosage = DosageQuantityTranslation(instruction.DoseAdministration.Dosage[0].DoseQuantity);
            // DoseAmount text is lowercased like the quantity and may be null.
            string clarifyingFreeText = DosageQuantityTranslation(instruction.DoseAdministration.DoseAmount?.Text);

            // A range needs a modifier on the first entry and a second entry. Quantities "1" and
            // "2" with modifier "TO" give "1 to 2", which Dosage.Normalize does not know, so the
            // result is (null, null, "1 to 2") plus any clarifying text.
            if (!string.IsNullOrEmpty(instruction.DoseAdministration.Dosage[0].DoseRangeModifier) && instruction.DoseAdministration.Dosage.Length > 1)
            {
                dosage = dosage + " " + DosageQuantityTranslation(instruction.DoseAdministration.Dosage[0].DoseRangeModifier + " " + instruction.DoseAdministration.Dosage[1].DoseQuantity);
            }


            // A null or empty quantity returns all nulls.
            if (!string.IsNullOrEmpty(dosage))
            {
                // Example: "1" normalizes to "1", so the result is ("1", "1", the clarifying text
                // or null).
                if (Dosage.Normalize(dosage) != null)
                {
                    return (dosage, Dosage.Normalize(dosage), EmptyIsNull(clarifyingFreeText));
                }
                else
                {
                    return (null, null, EmptyIsNull((dosage + " " + clarifyingFreeText).TrimEnd()));
                }
            }

            return (null, null, null);
        }


        /// <summary>
        /// Lowercases and trims; it is also used for the maximum-dose form and duration text.
        /// </summary>
        private string DosageUnitTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            return s;
        }
        /// <summary>
        /// Resolves the first Dosage entry's unit of measure and returns (unit display name, unit
        /// Guid, leftover text). It tries the unit joined with the dose clarifying text first, then
        /// the unit alone.
        /// </summary>
        private (string, Guid, string) SSDosageUnit(ObjectContext oc, RxMedication.RxSig.RxInstruction instruction)
        {
            if (instruction == null)
            {
                return (null, Guid.Empty, null);
            }

            if (instruction.DoseAdministration == null)
            {
                return (null, Guid.Empty, null);
            }

            if (instruction.DoseAdministration.Dosage == null)
            {
                return (null, Guid.Empty, null);
            }

            if (instruction.DoseAdministration.Dosage.Length == 0)
            {
                return (null, Guid.Empty, null);
            }



            // Only the first dosage entry's unit is used, even for a range.
            RxMedication.RxSig.RxDoseAdministration.RxDosage rxDosage = instruction.DoseAdministration.Dosage[0];
            string s = DosageUnitTranslation(rxDosage.DoseUnitOfMeasure.Text);
            string s3 = DosageUnitTranslation(instruction.DoseAdministration.DoseClarifyingFreeText);


            // Unit "Unit" with clarifying text "dose" gives "unit dose", the UnitDose Guid and no
            // leftover. With no clarifying text the joined string is just the unit, because the
            // trim removes the extra space.
            string s1 = DosageUnitTranslation((s + " " + s3));

            if (!MedicationUnit.Normalize(s1).Equals(Guid.Empty))
            {
                ListMedicationUnit medicationUnit = new ListMedicationUnitFactory(oc).FindObject(MedicationUnit.Normalize(s1));
                if (medicationUnit != null)
                {
                    // The display text becomes the list entry's Name, and the returned Guid is
                    // computed again from that name. So a list Name that MedicationUnit.Normalize
                    // does not know makes the Guid empty.
                    s1 = medicationUnit.Name;
                }

                return (s1, MedicationUnit.Normalize(s1), null);
            }

            // Second try, with the unit alone: "tablet" with clarifying text "with water" gives
            // the tablet entry and the leftover "with water".
            s1 = DosageUnitTranslation(s);
            if (!MedicationUnit.Normalize(s1).Equals(Guid.Empty))
            {
                ListMedicationUnit medicationUnit = new ListMedicationUnitFactory(oc).FindObject(MedicationUnit.Normalize(s1));
                if (medicationUnit != null)
                {
                    s1 = medicationUnit.Name;
                }

                return (s1, MedicationUnit.Normalize(s1), s3);
            }

            // Nothing was recognized, so the joined text, lowercased and trimmed, becomes the
            // leftover, such as "patch". With neither part present this is an empty string, not
            // null.
            return (null, Guid.Empty, DosageUnitTranslation(s + " " + s3));
        }


        /// <summary>
        /// Lowercases and trims, then replaces a few whole phrases with patient wording. The
        /// replacements fire only when the whole string equals the phrase, so "affected site"
        /// followed by more text stays as it is.
        /// </summary>
        private string RouteTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            switch (s)
            {
                case "both anterior nares":
                    return "into each nostril";
                case "both eyes":
                    return "into each eye";
                case "affected site":
                    return "to affected area";
                // "unspecified" becomes null, which drops the text wherever it is concatenated.
                case "unspecified":
                    return null;
                default:
                    {
                        return s;
                    }
            }
        }

        /// <summary>
        /// Turns "" into null; every other string, including whitespace-only strings, is returned
        /// unchanged.
        /// </summary>
        private string EmptyIsNull(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }

            return s;
        }

        /// <summary>
        /// Resolves the route of administration and returns (route display text, route Guid,
        /// post-route text, post-dosage-unit text). It tries route plus site plus route clarifying
        /// text, then the route alone, and otherwise returns everything as text. Site text that is
        /// not absorbed into the route is appended to the incoming post-dosage-unit text.
        /// </summary>
        private (string, Guid, string, string) SSRoute(ObjectContext oc, RxMedication.RxSig.RxInstruction instruction, string postDosageUnitText)
        {
            if (instruction == null)
            {
                return (null, Guid.Empty, null, postDosageUnitText);
            }

            if (instruction.DoseAdministration == null)
            {
                return (null, Guid.Empty, null, postDosageUnitText);
            }

            if (instruction.DoseAdministration.RouteOfAdministration == null)
            {
                return (null, Guid.Empty, null, postDosageUnitText);
            }


            string s1 = RouteTranslation(instruction.DoseAdministration.RouteOfAdministration.Text);
            // Route clarifying text; a null value becomes "" so that it adds nothing to the
            // concatenation.
            string s2 = RouteTranslation((instruction.DoseAdministration.RouteOfAdministrationClarifyingFreeText == null ? "" : instruction.DoseAdministration.RouteOfAdministrationClarifyingFreeText));
            // Site text and site clarifying text, joined. With both absent this is "", and "Both
            // Eyes" alone becomes "into each eye".
            string s3 = RouteTranslation((instruction.DoseAdministration?.SiteOfAdministration?.Text + " " + instruction.DoseAdministration?.SiteOfAdministrationClarifyingFreeText));
            // The order is route, site, route clarifying text; TrimEnd makes an empty piece add
            // nothing. For example, "nasal" with site "into each nostril" gives "nasal into each
            // nostril".
            string s4 = s1 + (" " + s3).TrimEnd() + (" " + s2).TrimEnd();

            // The combined form counts only if MedicationRoute.Normalize has a case for the whole
            // phrase. The display text then becomes PatientInstructions or Name, and the Guid is
            // recomputed from that text, so that text must itself normalize for the Guid to stay
            // set.
            if (!MedicationRoute.Normalize(s4).Equals(Guid.Empty))
            {
                ListMedicationRoute medicationRoute = new ListMedicationRouteFactory(oc).FindObject(MedicationRoute.Normalize(s4));
                if (medicationRoute != null)
                {
                    s4 = !string.IsNullOrEmpty(medicationRoute.PatientInstructions) ? medicationRoute.PatientInstructions : medicationRoute.Name;
                }

                return (s4, MedicationRoute.Normalize(s4), null, postDosageUnitText);
            }

            // Second try, with the route alone. "nasal" with site "into each nostril" fails above
            // but resolves here. The route clarifying text becomes post-route text, and the site
            // text is appended to the post-dosage-unit text.
            s4 = (s1 == null ? "" : s1);
            if (!MedicationRoute.Normalize(s4).Equals(Guid.Empty))
            {
                ListMedicationRoute medicationRoute = new ListMedicationRouteFactory(oc).FindObject(MedicationRoute.Normalize(s4));
                if (medicationRoute != null)
                {
                    s4 = !string.IsNullOrEmpty(medicationRoute.PatientInstructions) ? medicationRoute.PatientInstructions : medicationRoute.Name;
                }

                return (s4, MedicationRoute.Normalize(s4), EmptyIsNull(s2.Trim()), EmptyIsNull((postDosageUnitText + " " + s3).Trim()));
            }

            // Nothing was recognized. The route and its clarifying text become post-route text,
            // and the site text joins the post-dosage-unit text. Both pass through
            // RouteTranslation, which also lowercases the incoming unit text.
            return (null, Guid.Empty, EmptyIsNull(RouteTranslation(s1 + (" " + s2).TrimEnd())), EmptyIsNull(RouteTranslation(postDosageUnitText + (" " + s3).TrimEnd())));
        }



        /// <summary>
        /// Lowercases and trims, then rewrites a few whole phrases; for example, "2 times a day"
        /// becomes "two times a day" and "bedtime" becomes "at bedtime". It is applied both to each
        /// built piece and to the joined pieces.
        /// </summary>
        private  string FrequencyTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower().Trim();

            switch (s)
            {
                case "1 time a day":
                    return "once a day";
                case "2 times a day":
                    return "two times a day";
                case "3 times a day":
                    return "three times a day";
                case "4 times a day":
                    return "four times a day";
                case "bedtime":
                    return "at bedtime";
                case "evening":
                    return "in the evening";
                case "morning":
                    return "in the morning";
                case "breakfast":
                    return "with breakfast";
                case "dinner":
                    return "with dinner";
                case "lunch":
                    return "with lunch";
                case "supper":
                    return "with supper";
                case "evening meal":
                    return "with evening meal";
                default:
                    {
                        return s;
                    }
            }
        }
        /// <summary>
        /// Turns one instruction's timing-and-duration items into (frequency display text,
        /// frequency Guid, leftover timing text, treatment-period value). Items are grouped by type
        /// into six text pieces, each starting with a space, in a fixed order: intervals, times per
        /// interval, timing exceptions, dosing events, conjunctions, treatment periods.
        /// Progressively smaller combinations are then tried against MedicationFrequency.Normalize,
        /// and whatever a match leaves out is returned as leftover.
        /// </summary>
        private (string, Guid, string, int?) SSFrequency(ObjectContext oc, RxMedication.RxSig.RxInstruction instruction)
        {
            if (instruction == null)
            {
                return (null, Guid.Empty, null, null);
            }

            if (instruction.TimingAndDuration == null)
            {
                return (null, Guid.Empty, null, null);
            }

            if (instruction.TimingAndDuration.Length == 0)
            {
                return (null, Guid.Empty, null, null);
            }


            // IntervalOfTime items become "every ..." text. Value "6" with unit "hour" gives
            // "every 6 hours", value "1" with "day" gives "every day", and a "to" modifier with
            // values 4 and 6 gives "every 4 to 6 hours".
            string every = string.Empty;
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.IntervalOfTime)
                {
                    string value = rxTimingAndDuration.NumericValue?[0];

                    if (rxTimingAndDuration.VariableModifier?.ToLower() == "to")
                    {
                        value = value + " to " + rxTimingAndDuration.NumericValue?[1];
                    }

                    string code = rxTimingAndDuration.UnitsCode?.Text;

                    // Only "day" and "hour" units get a plural "s", and only when the value is not
                    // exactly "1".
                    if (value != "1")
                    {
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (code.ToLower() == "day" || code.ToLower() == "hour")
                            {
                                code += "s";
                            }
                        }

                    }

                    every = every + " " + FrequencyTranslation("every " + (value == "1" ? "" : value + " ") + code);
                }
            }

            // TherapeuticTimesPerTimeInterval items: "1" with "day" gives "1 time a day", which is
            // translated to "once a day"; "2" gives "two times a day".
            string timesPerInterval = string.Empty;
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.TherapeuticTimesPerTimeInterval)
                {
                    string value = rxTimingAndDuration.NumericValue?[0];

                    if (rxTimingAndDuration.VariableModifier?.ToLower() == "to")
                    {
                        value = value + " to " + rxTimingAndDuration.NumericValue?[1];
                    }

                    string code = rxTimingAndDuration.UnitsCode?.Text;
                    timesPerInterval = timesPerInterval + " " + FrequencyTranslation(value + (value == "1" ? " time a " : " times a ") + code);
                }
            }

            // Each TimingException item joins value, unit, modifier and event code, skipping
            // absent parts. Each result is kept in the list for the one-at-a-time try below and is
            // also added to the joined text.
            string timeInterval = string.Empty;
            List<string> timeIntervalList = new List<string>();
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.TimingException)
                {
                    timeIntervalList.Add(FrequencyTranslation(((rxTimingAndDuration.NumericValue != null && rxTimingAndDuration.NumericValue.Length != 0 ? rxTimingAndDuration.NumericValue[0] : "") + " ").TrimStart() +
                                                        (rxTimingAndDuration.UnitsCode?.Text + " ").TrimStart() +
                                                        (rxTimingAndDuration.ModifierCode?.Text + " ").TrimStart() +
                                                        rxTimingAndDuration.EventCode?.Text));

                    timeInterval = timeInterval + " " + timeIntervalList.Last();
                }
            }

            // DosingEvent trigger codes, translated so that "bedtime" becomes "at bedtime".
            string timeOfDay = string.Empty;
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.DosingEvent)
                {
                    timeOfDay = timeOfDay + " " + FrequencyTranslation(rxTimingAndDuration.TriggerCode?.Text);
                }
            }

            // TimingConjunction items contribute their clarifying free text.
            string wecWith = string.Empty;
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.TimingConjunction)
                {
                    wecWith = wecWith + " " + FrequencyTranslation(rxTimingAndDuration.ClarifyingFreeText);
                }
            }

            // TreatmentPeriod items give "for N unit" text, with the same day and hour
            // pluralizing.
            string for_ = string.Empty;
            int? numberOfDays = null;
            foreach (RxMedication.RxTimingAndDuration rxTimingAndDuration in instruction.TimingAndDuration)
            {
                if (rxTimingAndDuration.Type == RxMedication.RxTimingAndDuration.RxTimingAndDurationItemType.TreatmentPeriod)
                {
                    string value = rxTimingAndDuration.NumericValue?[0];
                    string code = rxTimingAndDuration.DurationCode?.Text;

                    if (value != "1")
                    {
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (code.ToLower() == "day" || code.ToLower() == "hour")
                            {
                                code += "s";
                            }
                        }
                    }


                    for_ = for_ + " " + FrequencyTranslation("for " + value + " " + code);

                    // The number is taken whatever the duration unit is, and the last parsable
                    // period wins; a non-integer value leaves the previous value.
                    if (int.TryParse(value, out int i))
                    {
                        numberOfDays = i;
                    }
                }
            }


            // First try, with every piece together: "1 time a day" plus the event "bedtime" gives
            // "once a day at bedtime", which normalizes to the hs Guid with no leftover.
            string fromDuration = FrequencyTranslation(every + timesPerInterval + timeInterval + timeOfDay + wecWith + for_);



            #region NormalizedFrequencyUid
            if (!MedicationFrequency.Normalize(fromDuration).Equals(Guid.Empty))
            {
                ListMedicationFrequency medicationFrequency = new ListMedicationFrequencyFactory(oc).FindObject(MedicationFrequency.Normalize(fromDuration));
                if (medicationFrequency != null)
                {
                    // The display text becomes PatientInstructions or Name, and the Guid is
                    // recomputed from it, so that text must itself normalize for the Guid to stay
                    // set.
                    fromDuration = !string.IsNullOrEmpty(medicationFrequency.PatientInstructions) ? medicationFrequency.PatientInstructions : medicationFrequency.Name;
                }

                return (fromDuration, MedicationFrequency.Normalize(fromDuration), null, numberOfDays);
            }

            // Second try, with interval, times and exceptions; dosing events, conjunctions and
            // treatment periods become leftover. "two times a day" with the event "breakfast"
            // fails the first try, then resolves here with the leftover "with breakfast".
            fromDuration = FrequencyTranslation(every + timesPerInterval + timeInterval);
            if (!MedicationFrequency.Normalize(fromDuration).Equals(Guid.Empty))
            {
                ListMedicationFrequency medicationFrequency = new ListMedicationFrequencyFactory(oc).FindObject(MedicationFrequency.Normalize(fromDuration));
                if (medicationFrequency != null)
                {
                    fromDuration = !string.IsNullOrEmpty(medicationFrequency.PatientInstructions) ? medicationFrequency.PatientInstructions : medicationFrequency.Name;
                }

                return (fromDuration, MedicationFrequency.Normalize(fromDuration), FrequencyTranslation(timeOfDay + wecWith + for_), numberOfDays);
            }


            // Third try, with interval and times plus one exception at a time. The first exception
            // that completes a known phrase is absorbed, and the other exceptions, in their
            // original order, lead the leftover.
            for (int i = 0; i < timeIntervalList.Count; i++)
            {
                fromDuration = FrequencyTranslation(every + timesPerInterval + " " + timeIntervalList[i]);
                if (!MedicationFrequency.Normalize(fromDuration).Equals(Guid.Empty))
                {
                    ListMedicationFrequency medicationFrequency = new ListMedicationFrequencyFactory(oc).FindObject(MedicationFrequency.Normalize(fromDuration));
                    if (medicationFrequency != null)
                    {
                        fromDuration = !string.IsNullOrEmpty(medicationFrequency.PatientInstructions) ? medicationFrequency.PatientInstructions : medicationFrequency.Name;
                    }

                    string s9 = string.Empty;
                    for (int j = 0; j < i; j++)
                    {
                        s9 = s9 + (" " + timeIntervalList[j]).TrimEnd();
                    }

                    string s17 = string.Empty;
                    for (int j = i + 1; j < timeIntervalList.Count; j++)
                    {
                        s17 = s17 + (" " + timeIntervalList[j]).TrimEnd();
                    }

                    return (fromDuration, MedicationFrequency.Normalize(fromDuration), FrequencyTranslation(s9 + s17 + timeOfDay + wecWith + for_), numberOfDays);
                }
            }

            // Fourth try, with interval and times only; all exceptions go to the leftover.
            fromDuration = FrequencyTranslation(every + timesPerInterval);
            if (!MedicationFrequency.Normalize(fromDuration).Equals(Guid.Empty))
            {
                ListMedicationFrequency medicationFrequency = new ListMedicationFrequencyFactory(oc).FindObject(MedicationFrequency.Normalize(fromDuration));
                if (medicationFrequency != null)
                {
                    fromDuration = !string.IsNullOrEmpty(medicationFrequency.PatientInstructions) ? medicationFrequency.PatientInstructions : medicationFrequency.Name;
                }

                return (fromDuration, MedicationFrequency.Normalize(fromDuration), FrequencyTranslation(timeInterval + timeOfDay + wecWith + for_), numberOfDays);
            }

            // Nothing was recognized: no frequency, with every piece as leftover text and the
            // treatment-period value still returned.
            return (null, Guid.Empty, FrequencyTranslation(every + timesPerInterval + timeInterval + timeOfDay + wecWith + for_), numberOfDays);
            #endregion
        }




        /// <summary>
        /// Lowercases only, without trimming, so surrounding spaces stop a phrase from matching
        /// Prn.Phrases.
        /// </summary>
        private string PrnTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower();

            return s;
        }
        /// <summary>
        /// Lowercases only; SSPrn trims the joined reason itself.
        /// </summary>
        private string PrnReasonTranslation(string s)
        {
            if (s == null)
            {
                return s;
            }

            s = s.ToLower();

            return s;
        }
        /// <summary>
        /// Reads PRN data from the instruction's IndicationForUse entries and returns (PRN phrase,
        /// reason, PRN flag, reason Guid, unmatched precursor text). Only a single indication is
        /// interpreted; none or several give no PRN flag, reason or text.
        /// </summary>
        private (string, string, bool, Guid, string) SSPrn(RxMedication.RxSig.RxInstruction instruction)
        {
            if (instruction == null)
            {
                return (null, null, false, Guid.Empty, null);
            }

            if (instruction.IndicationForUse == null)
            {
                return (null, null, false, Guid.Empty, null);
            }

            if (instruction.IndicationForUse.Length == 0)
            {
                return (null, null, false, Guid.Empty, null);
            }

            if (instruction.IndicationForUse.Length == 1)
            {
                string prn = PrnTranslation(instruction.IndicationForUse[0].IndicationPrecursor?.Text);
                // The reason is the indication text plus the instruction-level clarifying text,
                // lowercased and trimmed, and null when empty.
                string prnReason = EmptyIsNull(PrnReasonTranslation(instruction.IndicationForUse[0].Indication?.Text + " " + instruction.IndicationClarifyingFreeText).Trim());

                bool isPrn = false;
                Guid MedicationPRNReasonUid = Guid.Empty;
                string postText = null;

                if (!string.IsNullOrEmpty(prn))
                {
                    // The sig counts as PRN only when the precursor is one of the Prn phrases,
                    // such as "As needed"; a reason alone does not set the flag.
                    if (Prn.Phrases.Contains(prn))
                    {
                        isPrn = true;
                    }
                    else if (prn == "for")
                    {
                        prn = null;
                    }
                    else
                    {
                        // Any other precursor is kept as post text, which
                        // InstructionStructuredSIGFromParser puts into EndText.
                        postText = prn;

                        prn = null;
                    }
                }

                if (!string.IsNullOrEmpty(prnReason))
                {
                    // Indication "Pain" gives "for pain", which maps to the ForPain Guid. "sleep"
                    // gives "for sleep" and an empty Guid, but keeps its text.
                    prnReason = ("for " + prnReason);

                    MedicationPRNReasonUid = MedicationPRNReason.Normalize(prnReason);
                }

                return (prn, prnReason, isPrn, MedicationPRNReasonUid, postText);
            }
            else
            {
                // With several indications the result carries no PRN data.
                string postText = null;
                foreach (RxMedication.RxSig.RxIndicationForUse indication in instruction.IndicationForUse)
                {
                    string prn = PrnTranslation(instruction.IndicationForUse[0].IndicationPrecursor?.Text);
                    string prnReason = EmptyIsNull(PrnReasonTranslation((instruction.IndicationForUse[0].IndicationPrecursor?.Text + " ").TrimStart() +
                                              (instruction.IndicationForUse[0].Indication?.Text + " ").TrimStart() + instruction.IndicationClarifyingFreeText).Trim());

                }

                return (null, null, false, Guid.Empty, postText);
            }
        }

        /// <summary>
        /// Per-instance cache from FDB_MEDID to (RxNorm code, RxNorm qualifier), filled by
        /// UpdateMedicationSIGForHxImport. Nothing here removes entries, so it grows with each
        /// distinct MEDID that is found.
        /// </summary>
        Dictionary<int, Tuple<string, string>> medid2RxNormCode = new Dictionary<int, Tuple<string, string>>();

        /// <summary>
        /// Built during static initialization from the nested Phrases lists, joined as unescaped
        /// regex alternations, so each phrase is a regex fragment; that is why parentheses appear
        /// as "\\(s\\)". Groups before the frequency end with a space and groups after it start
        /// with one. Dosage and MedicationFrequency are required, and IgnoreCase applies
        /// throughout. Alternatives are tried in list order with backtracking, so reordering or
        /// adding phrases can change how an ambiguous sig is split.
        /// </summary>
        public static Regex _regex = new Regex($@"^(?<Action>{String.Join(" |", Action.Phrases)} )?(?<Dosage>{String.Join(" |", Dosage.Phrases)} )(?<MedicationUnit>{String.Join(" |", MedicationUnit.Phrases)} )?(?<DosageStrengthText>{String.Join(" |", DosageStrengthText.Phrases)} )?(?<DosageClarifyingFreeText>{String.Join(" |", DosageClarifyingFreeText.Phrases)} )?(?<SiteOfAdministration>{String.Join(" |", SiteOfAdministration.Phrases)} )?(?<Vehicle>{String.Join(" |", Vehicle.Phrases)} )?(?<MedicationRoute>{String.Join(" |", MedicationRoute.Phrases)} )?(?<MedicationFrequency>{String.Join("|", MedicationFrequency.Phrases)})(?<MedicationTrigger> {String.Join("| ", MedicationTrigger.Phrases)})?(?<Prn> {String.Join("| ", Prn.Phrases)})?(?<MedicationPRNReason> {String.Join("| ", MedicationPRNReason.Phrases)})?(?<MedicationDuration> {String.Join("| ", MedicationDuration.Phrases)})?(?<MaximumDoseRestrictions> {String.Join("|", MaximumDoseRestrictions.Phrases)})?(?<EndText>{String.Join("|", EndText.Phrases)})?$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Action verbs: Normalize maps a known verb to its SystemGuid constant, ignoring case and
        /// surrounding spaces, and returns Guid.Empty otherwise.
        /// </summary>
        private class Action
        {
            public static Guid Normalize(string action)
            {
                switch (action?.ToLower()?.Trim())
                {
                    case "administer":
                        return SystemGuid.MedicationAction_Administer;
                    case "apply":
                        return SystemGuid.MedicationAction_Apply;
                    case "chew":
                        return SystemGuid.MedicationAction_Chew;
                    case "give":
                        return SystemGuid.MedicationAction_Give;
                    case "infuse":
                        return SystemGuid.MedicationAction_Infuse;
                    case "inhale":
                        return SystemGuid.MedicationAction_Inhale;
                    case "inject":
                        return SystemGuid.MedicationAction_Inject;
                    case "insert":
                        return SystemGuid.MedicationAction_Insert;
                    case "instill":
                        return SystemGuid.MedicationAction_Instill;
                    case "spray":
                        return SystemGuid.MedicationAction_Spray;
                    case "suck":
                        return SystemGuid.MedicationAction_Suck;
                    case "swallow":
                        return SystemGuid.MedicationAction_Swallow;
                    case "take":
                        return SystemGuid.MedicationAction_Take;
                    case "use":
                        return SystemGuid.MedicationAction_Use;
                    default:
                        return Guid.Empty;
                }
            }
            /// <summary>
            /// Phrases the grammar accepts as an action. "place" is matched but has no Normalize
            /// case, so it always ends up as post-action text.
            /// </summary>
            public static List<string> Phrases = new List<string>() {
                                                                    "administer",
                                                                    "apply",
                                                                    "chew",
                                                                    "give",
                                                                    "infuse",
                                                                    "inhale",
                                                                    "inject",
                                                                    "insert",
                                                                    "instill",
                                                                    "spray",
                                                                    "suck",
                                                                    "swallow",
                                                                    "take",
                                                                    "use",
                                                                    "place"
            };
        }
        /// <summary>
        /// Dosage quantities: Normalize returns a canonical string rather than a Guid, or null when
        /// the quantity is unknown.
        /// </summary>
        private class Dosage
        {
            /// <summary>
            /// Word and parenthesized forms collapse to digits, so "one (1)", "one(1)" and "(1)"
            /// all give "1". Fractions and decimals keep their own form, so "1/2" and "0.5" stay
            /// distinct. Whole numbers above 30 and most other decimals, such as "2.5", return
            /// null.
            /// </summary>
            public static string Normalize(string dosage)
            {
                switch (dosage?.ToLower()?.Trim())
                {
                    case "one-quarter":
                    case "one-fourth":
                    case "1/4":
                        return "1/4";

                    case "0.25":
                        return "0.25";

                    case "one-half":
                    case "1/2 (one half)":
                    case "1/2":
                        return "1/2";

                    case "0.5":
                        return "0.5";

                    case "three-quarters":
                    case "three-quarter":
                    case "3/4":
                        return "3/4";

                    case "0.75":
                        return "0.75";

                    case "one (1)":
                    case "one(1)":
                    case "one":
                    case "(1)":
                    case "1":
                        return "1";

                    case "two (2)":
                    case "two(2)":
                    case "two":
                    case "(2)":
                    case "2":
                        return "2";

                    case "three (3)":
                    case "three(3)":
                    case "three":
                    case "(3)":
                    case "3":
                        return "3";

                    case "four (4)":
                    case "four(4)":
                    case "four":
                    case "(4)":
                    case "4":
                        return "4";

                    case "five (5)":
                    case "five(5)":
                    case "five":
                    case "(5)":
                    case "5":
                        return "5";

                    case "six (6)":
                    case "six(6)":
                    case "six":
                    case "(6)":
                    case "6":
                        return "6";

                    case "seven (7)":
                    case "seven(7)":
                    case "seven":
                    case "(7)":
                    case "7":
                        return "7";

                    case "eight (8)":
                    case "eight(8)":
                    case "eight":
                    case "(8)":
                    case "8":
                        return "8";

                    case "nine (9)":
                    case "nine(9)":
                    case "nine":
                    case "(9)":
                    case "9":
                        return "9";

                    case "ten (10)":
                    case "ten(10)":
                    case "ten":
                    case "(10)":
                    case "10":
                        return "10";

                    case "11":
                        return "11";
                    case "12":
                        return "12";
                    case "13":
                        return "13";
                    case "14":
                        return "14";
                    case "15":
                        return "15";
                    case "16":
                        return "16";
                    case "17":
                        return "17";
                    case "18":
                        return "18";
                    case "19":
                        return "19";

                    case "twenty (20)":
                    case "twenty(20)":
                    case "twenty":
                    case "(20)":
                    case "20":
                        return "20";

                    case "21":
                        return "21";
                    case "22":
                        return "22";
                    case "23":
                        return "23";
                    case "24":
                        return "24";
                    case "25":
                        return "25";
                    case "26":
                        return "26";
                    case "27":
                        return "27";
                    case "28":
                        return "28";
                    case "29":
                        return "29";

                    case "thirty (30)":
                    case "thirty(30)":
                    case "thirty":
                    case "(30)":
                    case "30":
                        return "30";

                    case "0.1":
                        return "0.1";
                    case "0.2":
                        return "0.2";
                    case "0.3":
                        return "0.3";
                    case "0.4":
                        return "0.4";
                    case "0.6":
                        return "0.6";
                    case "0.7":
                        return "0.7";
                    case "0.8":
                        return "0.8";
                    case "0.9":
                        return "0.9";
                    case "1.1":
                        return "1.1";
                    case "1.2":
                        return "1.2";
                    case "1.3":
                        return "1.3";
                    case "1.4":
                        return "1.4";
                    case "1.5":
                        return "1.5";
                    case "1.6":
                        return "1.6";
                    case "1.7":
                        return "1.7";
                    case "1.8":
                        return "1.8";
                    case "1.9":
                        return "1.9";
                    default:
                        return null;
                }
            }
            /// <summary>
            /// The grammar accepts more quantity forms than Normalize knows. Any integer, a
            /// decimal, a thousands form such as "1,000", a range such as "1-2", or an amount such
            /// as "a thin layer" matches the grammar, but normalizes to null and becomes
            /// post-quantity text.
            /// </summary>
            public static List<string> Phrases = new List<string>() {
                                                                "one-quarter",
                                                                "one-fourth",
                                                                "one-half",
                                                                "three-quarters?",
                                                                "1/4",
                                                                "1/2( \\(one half\\))?",
                                                                "3/4",
                                                                "one( ?\\(1\\))?",
                                                                "two( ?\\(2\\))?",
                                                                "three( ?\\(3\\))?",
                                                                "four( ?\\(4\\))?",
                                                                "five( ?\\(5\\))?",
                                                                "six( ?\\(6\\))?",
                                                                "seven( ?\\(7\\))?",
                                                                "eight( ?\\(8\\))?",
                                                                "nine( ?\\(9\\))?",
                                                                "ten( ?\\(10\\))?",
                                                                "twenty( ?\\(20\\))?",
                                                                "thirty( ?\\(30\\))?",
                                                                "[0-9]+",
                                                                "[0-9]*\\.[0-9]+",
                                                                "[1-9][0-9]{0,2},[0-9]{3}",
                                                                "\\([0-9]+\\)",
                                                                "[0-9.,]+(-| - | to )[0-9.,]+",
                                                                "(one-third|a few|a pea-sized amount|a small amount|a sufficient amount|a thin layer|as a thin layer)"
            };
        }
        /// <summary>
        /// Dose units: Normalize maps singular, plural and "(s)" spellings of common units to their
        /// SystemGuid constant, or returns Guid.Empty.
        /// </summary>
        private class MedicationUnit
        {
            public static Guid Normalize(string medicationUnit)
            {
                switch (medicationUnit?.ToLower()?.Trim())
                {
                    case "application":
                        return SystemGuid.MedicationUnit_Application;

                    case "capsule(s)":
                    case "capsules":
                    case "capsule":
                        return SystemGuid.MedicationUnit_Capsules;

                    case "drop(s)":
                    case "drops":
                    case "drop":
                        return SystemGuid.MedicationUnit_Drops;

                    case "gram(s)":
                    case "grams":
                    case "gram":
                        return SystemGuid.MedicationUnit_Grams;

                    case "microgram(s)":
                    case "micrograms":
                    case "microgram":
                        return SystemGuid.MedicationUnit_Micrograms;

                    case "milligram(s)":
                    case "milligrams":
                    case "milligram":
                    case "mg":
                        return SystemGuid.MedicationUnit_Milligrams;

                    case "milliliter(s)":
                    case "milliliters":
                    case "milliliter":
                        return SystemGuid.MedicationUnit_Milliliters;

                    case "ounce(s)":
                    case "ounces":
                    case "ounce":
                    case "oz":
                        return SystemGuid.MedicationUnit_Oz;

                    case "puff(s)":
                    case "puffs":
                    case "puff":
                        return SystemGuid.MedicationUnit_Puffs;

                    case "sprays":
                    case "spray":
                        return SystemGuid.MedicationUnit_Spray;

                    case "suppositories":
                    case "suppository":
                        return SystemGuid.MedicationUnit_Suppository;

                    case "tablespoon(s)":
                    case "tablespoons":
                    case "tablespoon":
                        return SystemGuid.MedicationUnit_Tablespoons;

                    case "tablet(s)":
                    case "tablets":
                    case "tablet":
                    case "tab(s)":
                    case "tabs":
                    case "tab":
                        return SystemGuid.MedicationUnit_Tablets;

                    case "teaspoon(s)":
                    case "teaspoons":
                    case "teaspoon":
                        return SystemGuid.MedicationUnit_Teaspoons;

                    case "unit dose":
                        return SystemGuid.MedicationUnit_UnitDose;

                    case "unit(s)":
                    case "units":
                    case "unit":
                        return SystemGuid.MedicationUnit_Unit;

                    default:
                        return Guid.Empty;
                }
            }
            /// <summary>
            /// Units the grammar accepts, with "(s)" escaped. Units such as "mcg", "mg/kg" or
            /// "patch" have no Normalize case and become post-unit text.
            /// </summary>
            public static List<string> Phrases = new List<string>() {
                                                                    "application",
                                                                    "capsule\\(s\\)",
                                                                    "capsules",
                                                                    "capsule",
                                                                    "drop\\(s\\)",
                                                                    "drops",
                                                                    "drop",
                                                                    "gram\\(s\\)",
                                                                    "grams",
                                                                    "gram",
                                                                    "microgram\\(s\\)",
                                                                    "micrograms",
                                                                    "microgram",
                                                                    "milligram\\(s\\)",
                                                                    "milligrams",
                                                                    "milligram",
                                                                    "mg",
                                                                    "milliliter\\(s\\)",
                                                                    "milliliters",
                                                                    "milliliter",
                                                                    "ounce\\(s\\)",
                                                                    "ounces",
                                                                    "ounce",
                                                                    "oz",
                                                                    "puff\\(s\\)",
                                                                    "puffs",
                                                                    "puff",
                                                                    "sprays",
                                                                    "spray",
                                                                    "suppositories",
                                                                    "suppository",
                                                                    "tablespoon\\(s\\)",
                                                                    "tablespoons",
                                                                    "tablespoon",
                                                                    "tablet\\(s\\)",
                                                                    "tablets",
                                                                    "tablet",
                                                                    "tab\\(s\\)",
                                                                    "tabs",
                                                                    "tab",
                                                                    "teaspoon\\(s\\)",
                                                                    "teaspoons",
                                                                    "teaspoon",
                                                                    "unit dose",
                                                                    "unit\\(s\\)",
                                                                    "units",
                                                                    "unit",
                                                                    "mcg",
                                                                    "mcg/m2",
                                                                    "mcg/hour",
                                                                    "mcg/kg/hour",
                                                                    "mcg/kg/minute",
                                                                    "mcg/m2/hour",
                                                                    "mcg/minute",
                                                                    "meq",
                                                                    "meq/hour",
                                                                    "meq/kg/hour",
                                                                    "mg/kg",
                                                                    "mg/m2",
                                                                    "mg/hour",
                                                                    "mg/kg/day",
                                                                    "mg/kg/hour",
                                                                    "mg/m2/hour",
                                                                    "mg/minute",
                                                                    "million units/hour",
                                                                    "million units/kg",
                                                                    "milliunit/minute",
                                                                    "gram/m2",
                                                                    "dose",
                                                                    "films",
                                                                    "film",
                                                                    "packets",
                                                                    "packet",
                                                                    "patches",
                                                                    "patch",
                                                                    "scoops",
                                                                    "scoop",
                                                                    "applicatorful",
                                                                    "centimeters",
                                                                    "inch ribbon",
                                                                    "inches",
                                                                    "inch",
                                                                    "cm ribbon",
                                                                    "million units",
                                                                    "pellets",
                                                                    "pellet",
                                                                    "pumps",
                                                                    "pump",
                                                                    "sachet",
                                                                    "wafers",
                                                                    "wafer",
                                                                    "vaginal ring",
                                                                    "vaginal insert",
                                                                    "ophthalmic insert",
                                                                    "nanogram/kg/minute",
                                                                    "piece of gum",
                                                                    "unit/kg",
                                                                    "unit/kg/hour",
                                                                    "unit/m2",
                                                                    "unit/minute"
            };
        }
        /// <summary>
        /// Parenthesized strengths such as "(500 mg)" or "(equivalent to 250 mg)". With no
        /// Normalize, matched text always becomes part of the post-unit text.
        /// </summary>
        private class DosageStrengthText
        {
            public static List<string> Phrases = new List<string>() { "\\((not to exceed |NTE |equivalent to |up to max |maximum of )?[0-9,.]+((-| - | to )[0-9,.]+)? (mg|mcg|ml|unit|units/day|gram|mcg/day|mcg/hour|mg/hr|mg/day|mg/kg|mg/kg/day|mg/m2/day|oz|meq|mm|ampules|inch ribbon|inch|cm ribbon|cm|million units|million units/day)\\)" };
        }
        /// <summary>
        /// Infusion durations and rate limits such as "over 30 minutes"; they always become
        /// post-unit text.
        /// </summary>
        private class DosageClarifyingFreeText
        {
            public static List<string> Phrases = new List<string>() { "over( at least| no less than| approximately)? [0-9.]+(-[0-9.]+)? (second|minute|hour)(s|\\(s\\))?", "at a rate not to exceed [0-9.]+(-[0-9.]+)? (ml/min|ml/hr|ml/kg/min|mg/min|meq/hour(\\(s\\))?)" };
        }
        /// <summary>
        /// Site phrases such as "into each eye" or "to affected area"; on the free-text path they
        /// always become post-unit text.
        /// </summary>
        private class SiteOfAdministration
        {
            public static List<string> Phrases = new List<string>() {
                                                                                "(in|into|to) (1|one|each|both|the|either the left or right) nostril(s|\\(s\\))?( in the morning| and the other half into the other nostril)?",
                                                                                "(in|into|to)( the)?( lower)?( conjunctival sac(s|\\(s\\))?)?( lid(s|\\(s\\))?)?( in| of)?( the)? (both|each|left|right|affected|unaffected|operated) eye(s|\\(s\\))?",
                                                                                "(in|into|to)( the)? (both|each|left|right|affected|unaffected) ear(s|\\(s\\))?",
                                                                                "(in|into|to)( the)? (both|each|left|right|affected|unaffected) knee(s|\\(s\\))?",
                                                                                "(in|into|to)( the)? (small|medium|large) joint(s|\\(s\\))?",
                                                                                "(on|onto|on top|to top|to|under|over)( of)?( the)? tongue(,|;)?( (let|allow|allow to|and allow to|where( it| they)? will) dissolve((;|,| and)? then swallow)?| xxxfollow with sip of water, allow to dissolve and then swallow)?",
                                                                                "(in|into|to|over)( each)?( of)?( the)?(clean, dry)? affected( area(s|\\(s\\))?)?( and surrounding area(s|\\(s\\))?)?(,|;)?( completely| of skin| lesion(s|\\(s\\))?| of the face| scalp area| on the face and/or scalp| after washing with a mild soap| after washing( thoroughly with soap and warm water and patting dry)?| before bedtime| of the body, arms, hands and/or legs| lather, leave in place for [0-9]+ minutes and then rinse off with water)?",
                                                                                "in the abdomen, thigh, or (upper|outer area of) arm;?( for [0-9]+ doses| rotating injection sites| rotate sites)?",
                                                                                "at the same site positioned right next to each other",
                                                                                "in the mouth", "into bladder",
                                                                                "into the mouth, over the tongue",
                                                                                "to forearm",
                                                                                "to intact skin",
                                                                                "to most painful area",
                                                                                "to the lower abdomen area",
                                                                                "to upper arm",
                                                                                "to upper gum above incisor",
                                                                                "to upper right or left thigh",
                                                                                "to wet hair",
                                                                                "to wet scalp",
                                                                                "to wet skin",
                                                                                "to wound dressing",
                                                                                "to applicator and apply to upper eyelid, along eyelashes,",
                                                                                "to clean, dry skin of the back, abdomen, and upper arms, or thighs",
                                                                                "to cleansed affected area",
                                                                                "to completely dry skin",
                                                                                "to cover only the psoriatic lesions",
                                                                                "to diseased or damaged nails",
                                                                                "to lesion areas",
                                                                                "to nail tissue"
            };
        }
        /// <summary>
        /// Delivery devices and mixing instructions such as "via nebulizer" or "with water"; they
        /// always become post-unit text.
        /// </summary>
        private class Vehicle
        {
            public static List<string> Phrases = new List<string>() { "via (applicator|catheter|nebulizer|infusion pump|subcutaneous infusion|on-body infusor|venous line of dialysis circuit|urethral catheter/cystostomy tube)", "(and )?((diluted?|dissolved?|mix(ed)?) )?(with|in) ((full |one-half )?glass )?(\\(?[0-9.,]+((-| to )[0-9.,]+)? ?(ml|milliliters|ounces|oz|tablespoons?|teaspoon(ful)?)(/[0-9]+ (ml))?\\)? )?(of |a )?((,|;|or| )*(cold |warm |cool |cool/cold )?(drink|liquid|food|soft food|water|milk|juice|apple juice|fruit juice|orange juice|milk|yogurt|berry jelly|broth|normal saline|% NaCl|cola|other soft drink))+ ?(at room temperature|in dosing cups provided|and then drink within [0-9]+ minutes|in mouth and gargle and spit out|to a final concentration of [0-9]+%)?(,|;|or| )*(then |and )?(,|;|or| )*(take |drink )?((,|;|or| )*(immediately|without chewing))?", "(and |;)?sprinkled? (and mix )?(entire )?(contents )?(in |into |on |onto )?(\\(?[0-9.,]+((-| to )[0-9.,]+)? ?(ml|milliliters|ounces|oz|tablespoons?|teaspoon(ful)?)(/[0-9]+ (ml))?\\)?\\.? )?(of |a )?((,|;|or| )*(cold |warm |cool |cool/cold )?(drink|liquid|food|soft food|water|milk|juice|apple juice|fruit juice|orange juice|milk|yogurt|berry jelly|broth|normal saline|% NaCl|cola|other soft drink))+(,|;|or| )*(then |and )?(,|;|or| )*(take |drink )?((,|;|or| )*(immediately|without chewing))?" };
        }
        /// <summary>
        /// Routes: Normalize accepts "by X route", "X route", "X" and, for most routes, an
        /// abbreviation, and returns the route's SystemGuid constant or Guid.Empty.
        /// </summary>
        private class MedicationRoute
        {
            public static Guid Normalize(string medicationUnit)
            {
                switch (medicationUnit?.ToLower()?.Trim())
                {
                    case "by buccal route":
                    case "buccal route":
                    case "buccal":
                    case "bucc":
                        return SystemGuid.MedicationRoute_Buccal;

                    case "by combination route":
                    case "combination route":
                    case "combination":
                    case "comb":
                        return SystemGuid.MedicationRoute_Combination;

                    case "by dental route":
                    case "dental route":
                    case "dental":
                    case "dent":
                        return SystemGuid.MedicationRoute_Dental;

                    case "by epidural route":
                    case "epidural route":
                    case "epidural":
                    case "epid":
                        return SystemGuid.MedicationRoute_Epidural;

                    case "by hemodialysis route":
                    case "hemodialysis route":
                    case "hemodialysis":
                    case "hemo":
                        return SystemGuid.MedicationRoute_Hemodialysis;

                    case "by intra-arterial route":
                    case "intra-arterial route":
                    case "intra-arterial":
                    case "iart":
                        return SystemGuid.MedicationRoute_IntraArterial;

                    case "by intra-articular route":
                    case "intra-articular route":
                    case "intra-articular":
                    case "iatc":
                        return SystemGuid.MedicationRoute_IntraArticular;

                    case "by intra-cavernosal route":
                    case "by intracavernosal route":
                    case "intracavernosal route":
                    case "intracavernosal":
                    case "icav":
                        return SystemGuid.MedicationRoute_Intracavernosal;

                    case "by intradermal route":
                    case "intradermal route":
                    case "intradermal":
                    case "idrm":
                        return SystemGuid.MedicationRoute_Intradermal;

                    case "by intramuscular route":
                    case "intramuscular route":
                    case "intramuscular":
                    case "im":
                        return SystemGuid.MedicationRoute_Intramuscular;

                    case "by implant route":
                    case "implant route":
                    case "implant":
                    case "impl":
                        return SystemGuid.MedicationRoute_Implant;

                    case "by inhalation route":
                    case "inhalation route":
                    case "inhalation":
                    case "inh":
                        return SystemGuid.MedicationRoute_Inhalation;

                    case "by injection route":
                    case "injection route":
                    case "injection":
                    case "inj":
                        return SystemGuid.MedicationRoute_Injection;

                    case "by intrapleural route":
                    case "intrapleural route":
                    case "intrapleural":
                    case "inpl":
                        return SystemGuid.MedicationRoute_Intrapleural;

                    case "by intratracheal route":
                    case "intratracheal route":
                    case "intratracheal":
                    case "intr":
                        return SystemGuid.MedicationRoute_Intratracheal;

                    case "by in vitro route":
                    case "in vitro route":
                    case "in vitro":
                    case "invt":
                        return SystemGuid.MedicationRoute_InVitro;

                    case "by intraocular route":
                    case "intraocular route":
                    case "intraocular":
                    case "io":
                        return SystemGuid.MedicationRoute_Intraocular;

                    case "by intraperitoneal route":
                    case "intraperitoneal route":
                    case "intraperitoneal":
                    case "ip":
                        return SystemGuid.MedicationRoute_Intraperitoneal;

                    case "by irrigation route":
                    case "irrigation route":
                    case "irrigation":
                    case "irrg":
                        return SystemGuid.MedicationRoute_Irrigation;

                    case "by intrathecal route":
                    case "intrathecal route":
                    case "intrathecal":
                    case "it":
                        return SystemGuid.MedicationRoute_Intrathecal;

                    case "by intrauterine route":
                    case "intrauterine route":
                    case "intrauterine":
                    case "iu":
                        return SystemGuid.MedicationRoute_Intrauterine;

                    case "by intravenous route":
                    case "intravenous route":
                    case "intravenous":
                    case "iv":
                        return SystemGuid.MedicationRoute_Intravenous;

                    case "by intravesical route":
                    case "intravesical route":
                    case "intravesical":
                    case "ives":
                        return SystemGuid.MedicationRoute_Intravesical;

                    case "by miscellaneous route":
                    case "miscellaneous route":
                    case "miscellaneous":
                    case "misc.(non-drug; combo route:":
                    case "misc":
                        return SystemGuid.MedicationRoute_Misc;

                    case "by mucous membrane route":
                    case "mucous membrane route":
                    case "mucous membrane":
                    case "mm":
                        return SystemGuid.MedicationRoute_MucousMembrane;

                    case "by nasal route":
                    case "nasally":
                    case "nasal route":
                    case "nasal":
                        return SystemGuid.MedicationRoute_Nasal;

                    case "by ophthalmic route":
                    case "ophthalmic route":
                    case "ophthalmic":
                    case "oph":
                        return SystemGuid.MedicationRoute_Ophthalmic;

                    case "by otic route":
                    case "otic route":
                    case "otic":
                        return SystemGuid.MedicationRoute_Otic;

                    case "by percutaneous route":
                    case "percutaneous route":
                    case "percutaneous":
                    case "pcut":
                        return SystemGuid.MedicationRoute_Percutaneous;

                    case "by perfusion route":
                    case "perfusion route":
                    case "perfusion":
                    case "perf":
                        return SystemGuid.MedicationRoute_Perfusion;

                    case "by periodontal route":
                    case "periodontal route":
                    case "periodontal":
                    case "pdnt":
                        return SystemGuid.MedicationRoute_Periodontal;

                    case "by mouth":
                    case "by oral route":
                    case "by oral":
                    case "orally":
                    case "oral route":
                    case "oral":
                    case "po":
                        return SystemGuid.MedicationRoute_Oral;

                    case "by rectal route":
                    case "rectal route":
                    case "rectal":
                    case "rtl":
                        return SystemGuid.MedicationRoute_Rectal;

                    case "by subdermal route":
                    case "subdermal route":
                    case "subdermal":
                    case "sdrm":
                        return SystemGuid.MedicationRoute_Subdermal;

                    case "by sublingual route":
                    case "sublingual route":
                    case "sublingual":
                    case "sl":
                        return SystemGuid.MedicationRoute_Sublingual;

                    case "by subcutaneous route":
                    case "subcutaneously":
                    case "subcutaneous route":
                    case "subcutaneous":
                    case "sq":
                        return SystemGuid.MedicationRoute_Subcutaneous;

                    case "by transdermal route":
                    case "transdermal route":
                    case "transdermal":
                    case "td":
                        return SystemGuid.MedicationRoute_Transdermal;

                    case "by translingual route":
                    case "translingual route":
                    case "translingual":
                    case "tl":
                        return SystemGuid.MedicationRoute_Translingual;

                    case "by topical route":
                    case "topical route":
                    case "topical":
                    case "top":
                        return SystemGuid.MedicationRoute_Topical;

                    case "by urethral route":
                    case "urethral route":
                    case "urethral":
                    case "urth":
                        return SystemGuid.MedicationRoute_Urethral;

                    case "by vaginal route":
                    case "vaginal route":
                    case "vaginal":
                    case "vag":
                        return SystemGuid.MedicationRoute_Vaginal;

                    default:
                        return Guid.Empty;
                }
            }
            /// <summary>
            /// The grammar accepts more route phrases than Normalize knows. "mouth" without "by",
            /// "rectally", "intraarterial" without the hyphen, and the fixed "by ... route" phrases
            /// at the end all match, but normalize to Guid.Empty and become post-route text.
            /// </summary>
            public static List<string> Phrases = new List<string>() {
                                                    "(by )?(buccal|bucc)( route)?",
                                                    "(by )?(combination|comb)( route)?",
                                                    "(by )?(dental|dent)( route)?",
                                                    "(by )?(epidural|epid)( route)?",
                                                    "(by )?(hemodialysis|hemo)( route)?",
                                                    "(by )?(implant|impl)( route)?",
                                                    "(by )?(in vitro|invt)( route)?",
                                                    "(by )?(inhalation|inh)( route)?",
                                                    "(by )?(injection|inj)( route)?",
                                                    "(by )?(intra-?arterial|iart)( route)?",
                                                    "(by )?(intra-?articular|iatc)( route)?",
                                                    "(by )?(intra-?cavernosal|icav)( route)?",
                                                    "(by )?(intra-?dermal|idrm)( route)?",
                                                    "(by )?(intra-?muscular|im)( route)?",
                                                    "(by )?(intra-?ocular|io)( route)?",
                                                    "(by )?(intra-?peritoneal|ip)( route)?",
                                                    "(by )?(intra-?pleural|inpl)( route)?",
                                                    "(by )?(intra-?thecal|it)( route)?",
                                                    "(by )?(intra-?tracheal|intr)( route)?",
                                                    "(by )?(intra-?uterine|iu)( route)?",
                                                    "(by )?(intra-?venous|iv)( route)?",
                                                    "(by )?(intra-?vesical|ives)( route)?",
                                                    "(by )?(irrigation|irrg)( route)?",
                                                    "(by )?(miscellaneous|misc)( route)?",
                                                    "(by )?(mucous membrane|mm)( route)?",
                                                    "(by )?(nasal|nasally)( route)?",
                                                    "(by )?(ophthalmic|oph)( route)?",
                                                    "(by )?(oral|orally|mouth|po)( route)?",
                                                    "(by )?(otic)( route)?",
                                                    "(by )?(percutaneous|pcut)( route)?",
                                                    "(by )?(perfusion|perf)( route)?",
                                                    "(by )?(periodontal|pdnt)( route)?",
                                                    "(by )?(rectal|rectally|rtl)( route)?",
                                                    "(by )?(subcutaneous|subcutaneously|sq)( route)?",
                                                    "(by )?(subdermal|sdrm)( route)?",
                                                    "(by )?(sublingual|sl)( route)?",
                                                    "(by )?(topical|top)( route)?",
                                                    "(by )?(transdermal|transdermally|td)( route)?",
                                                    "(by )?(translingual|tl)( route)?",
                                                    "(by )?(urethral|urth)( route)?",
                                                    "(by )?(vaginal|vag)( route)?",
                                                    "misc.\\(non-drug; combo route\\)",
                                                    "by cont subcutan infusi route",
                                                    "by continuous epidural route",
                                                    "by continuous infusion route",
                                                    "by intra-urethral route",
                                                    "by intrabursal route",
                                                    "by intracavity route",
                                                    "by intralesional route",
                                                    "by intranasal route",
                                                    "by intrasynovial route",
                                                    "by intravitreal route",
                                                    "by nebulization route",
                                                    "by subconjunctival route",
                                                    "by cervical route",
                                                    "by cont intrathecal inf route",
                                                    "by intracardiac route",
                                                    "by sublesional route",
                                                    "by subretinal route"
            };
        }
        /// <summary>
        /// Frequencies: Normalize maps many spellings, such as "bid", "twice daily" and "2 times a
        /// day", to one SystemGuid constant each, or returns Guid.Empty.
        /// </summary>
        private class MedicationFrequency
        {
            public static Guid Normalize(string medicationUnit)
            {
                switch (medicationUnit?.ToLower()?.Trim())
                {
                    case "ac":
                    case "before meals":
                        return SystemGuid.MedicationFrequency_ac;

                    case "ac & hs":
                    case "before meals & at bed time":
                        return SystemGuid.MedicationFrequency_achs;

                    case "bid":
                    case "two times a day":
                    case "two times daily":
                    case "2 times per day":
                    case "2 times a day":
                    case "2 times daily":
                    case "twice a day":
                    case "twice daily":
                    case "twice per day":
                    case "twice each day":
                        return SystemGuid.MedicationFrequency_bid;

                    case "biw":
                    case "biweekly":
                    case "twice weekly":
                    case "twice a week":
                    case "2 times a week":
                    case "2 times weekly":
                        return SystemGuid.MedicationFrequency_biw;

                    case "hs":
                    case "one time daily at bedtime":
                    case "once daily at bed time":
                    case "once at bed time":
                    case "1 time a day at bedtime":
                    case "daily at bed time":
                    case "every day at bed time":
                    case "everyday at bedtime":
                    case "at bed time":
                    case "once daily at bedtime":
                    case "once at bedtime":
                    case "daily at bedtime":
                    case "every day at bedtime":
                    case "once a day at bed time":
                    case "once a day at bedtime":
                    case "once daily before bedtime":
                    case "at bedtime":
                        return SystemGuid.MedicationFrequency_hs;

                    case "pc":
                    case "after meals":
                        return SystemGuid.MedicationFrequency_pc;

                    case "q12h":
                    case "every 12 hours":
                    case "every twelve hours":
                        return SystemGuid.MedicationFrequency_q12h;

                    case "q2h":
                    case "every 2 hours":
                    case "every two hours":
                        return SystemGuid.MedicationFrequency_q2h;

                    case "q3-4h":
                    case "every 3-4 hours":
                    case "every 3 to 4 hours":
                        return SystemGuid.MedicationFrequency_q34h;

                    case "q4-6h":
                    case "every 4-6 hours":
                    case "every 4 to 6 hours":
                        return SystemGuid.MedicationFrequency_q46h;

                    case "q4h":
                    case "every four hours":
                    case "every 4 hours":
                        return SystemGuid.MedicationFrequency_q4h;

                    case "q6h":
                    case "every six hours":
                    case "every 6 hours":
                        return SystemGuid.MedicationFrequency_q6h;

                    case "q8h":
                    case "every eight hours":
                    case "every 8 hours":
                        return SystemGuid.MedicationFrequency_q8h;

                    case "q6-8h":
                    case "every 6-8 hours":
                    case "every 6 to 8 hours":
                        return SystemGuid.MedicationFrequency_q68h;

                    case "q24h":
                    case "every 24 hours":
                        return SystemGuid.MedicationFrequency_q24h;

                    case "q72h":
                    case "every 72 hours":
                        return SystemGuid.MedicationFrequency_q72h;

                    case "q7d":
                    case "every 7 days":
                        return SystemGuid.MedicationFrequency_q7d;

                    case "qam":
                    case "every day in the morning":
                    case "once daily in the morning":
                    case "daily in the morning":
                    case "every morning":
                    case "1 time a day in the morning":
                    case "once a day in the morning":
                    case "every day every morning":
                    case "in the morning":
                        return SystemGuid.MedicationFrequency_qam;

                    case "qd":
                    case "every day":
                    case "each day":
                    case "once each day":
                    case "once a day":
                    case "once every day":
                    case "once daily":
                    case "one time a day":
                    case "one time daily":
                    case "once per day":
                    case "1 (one) time each day":
                    case "1 time each day":
                    case "1 times a day":
                    case "1 times per day":
                    case "1 times daily":
                    case "1 time a day":
                    case "1 time daily":
                    case "a day":
                    case "daily":
                        return SystemGuid.MedicationFrequency_qd;

                    case "qh":
                    case "every hour":
                        return SystemGuid.MedicationFrequency_qh;

                    case "qhs":
                    case "every night at bedtime":
                    case "nightly at bedtime":
                        return SystemGuid.MedicationFrequency_qhs;

                    case "qid":
                    case "four times per day":
                    case "four times a day":
                    case "four times daily":
                    case "4 times per day":
                    case "4 times a day":
                    case "4 times daily":
                        return SystemGuid.MedicationFrequency_qid;

                    case "qod":
                    case "every other day":
                    case "every 2 days":
                        return SystemGuid.MedicationFrequency_qod;

                    case "qpm":
                    case "each evening":
                    case "every evening":
                    case "every day in the evening":
                    case "once daily in the evening":
                    case "1 time a day in the evening":
                    case "once a day in the evening":
                    case "every day every evening":
                    case "in the evening":
                        return SystemGuid.MedicationFrequency_qpm;

                    case "qs":
                    case "quantity sufficient":
                        return SystemGuid.MedicationFrequency_qs;

                    case "qw":
                    case "once a week":
                    case "once weekly":
                    case "1 time a week":
                    case "1 a week":
                    case "1 weekly":
                    case "every week":
                    case "weekly":
                    case "1 x /week":
                        return SystemGuid.MedicationFrequency_qw;

                    case "tid":
                    case "three times a day":
                    case "three times per day":
                    case "three times daily":
                    case "3 times a day":
                    case "3 times per day":
                    case "3 times daily":
                        return SystemGuid.MedicationFrequency_tid;

                    case "tiw":
                    case "3 times a week":
                    case "3 times weekly":
                        return SystemGuid.MedicationFrequency_tiw;

                    case "ud":
                    case "as directed":
                        return SystemGuid.MedicationFrequency_ud;

                    default:
                        return Guid.Empty;
                }
            }
            /// <summary>
            /// The phrases mirror the Normalize cases, with regex escapes where needed, and end
            /// with generic patterns. Text matched only by a generic pattern, such as "every 3
            /// days" or "5 times a day", normalizes to Guid.Empty and becomes post-frequency text.
            /// </summary>
            public static List<string> Phrases = new List<string>() {
                                                                "ac",
                                                                "before meals",
                                                                "ac & hs",
                                                                "before meals & at bed time",
                                                                "bid",
                                                                "two times a day",
                                                                "two times daily",
                                                                "2 times per day",
                                                                "2 times a day",
                                                                "2 times daily",
                                                                "twice a day",
                                                                "twice daily",
                                                                "twice per day",
                                                                "twice each day",
                                                                "biw",
                                                                "biweekly",
                                                                "twice weekly",
                                                                "twice a week",
                                                                "2 times a week",
                                                                "2 times weekly",
                                                                "hs",
                                                                "one time daily at bedtime",
                                                                "once daily at bed time",
                                                                "once at bed time",
                                                                "1 time a day at bedtime",
                                                                "daily at bed time",
                                                                "every day at bed time",
                                                                "everyday at bedtime",
                                                                "at bed time",
                                                                "once daily at bedtime",
                                                                "once at bedtime",
                                                                "daily at bedtime",
                                                                "every day at bedtime",
                                                                "once a day at bed time",
                                                                "once a day at bedtime",
                                                                "once daily before bedtime",
                                                                "at bedtime",
                                                                "pc",
                                                                "after meals",
                                                                "q12h",
                                                                "every 12 hours",
                                                                "every twelve hours",
                                                                "q2h",
                                                                "every 2 hours",
                                                                "every two hours",
                                                                "q3-4h",
                                                                "every 3-4 hours",
                                                                "every 3 to 4 hours",
                                                                "q4-6h",
                                                                "every 4-6 hours",
                                                                "every 4 to 6 hours",
                                                                "q4h",
                                                                "every four hours",
                                                                "every 4 hours",
                                                                "q6h",
                                                                "every six hours",
                                                                "every 6 hours",
                                                                "q8h",
                                                                "every eight hours",
                                                                "every 8 hours",
                                                                "q6-8h",
                                                                "every 6-8 hours",
                                                                "every 6 to 8 hours",
                                                                "q24h",
                                                                "every 24 hours",
                                                                "q72h",
                                                                "every 72 hours",
                                                                "q7d",
                                                                "every 7 days",
                                                                "qam",
                                                                "every day in the morning",
                                                                "once daily in the morning",
                                                                "daily in the morning",
                                                                "every morning",
                                                                "1 time a day in the morning",
                                                                "once a day in the morning",
                                                                "every day every morning",
                                                                "in the morning",
                                                                "qd",
                                                                "every day",
                                                                "each day",
                                                                "once each day",
                                                                "once a day",
                                                                "once every day",
                                                                "once daily",
                                                                "one time a day",
                                                                "one time daily",
                                                                "once per day",
                                                                "1 \\(one\\) time each day",
                                                                "1 times a day",
                                                                "1 times per day",
                                                                "1 times daily",
                                                                "1 time a day",
                                                                "1 time daily",
                                                                "a day",
                                                                "daily",
                                                                "qh",
                                                                "every hour",
                                                                "qhs",
                                                                "every night at bedtime",
                                                                "nightly at bedtime",
                                                                "qid",
                                                                "four times per day",
                                                                "four times a day",
                                                                "four times daily",
                                                                "4 times per day",
                                                                "4 times a day",
                                                                "4 times daily",
                                                                "qod",
                                                                "every other day",
                                                                "every 2 days",
                                                                "qpm",
                                                                "each evening",
                                                                "every evening",
                                                                "every day in the evening",
                                                                "once daily in the evening",
                                                                "1 time a day in the evening",
                                                                "once a day in the evening",
                                                                "every day every evening",
                                                                "in the evening",
                                                                "qs",
                                                                "quantity sufficient",
                                                                "qw",
                                                                "once a week",
                                                                "once weekly",
                                                                "1 time a week",
                                                                "1 a week",
                                                                "1 weekly",
                                                                "every week",
                                                                "weekly",
                                                                "1 x /week",
                                                                "tid",
                                                                "three times a day",
                                                                "three times per day",
                                                                "three times daily",
                                                                "3 times a day",
                                                                "3 times per day",
                                                                "3 times daily",
                                                                "tiw",
                                                                "3 times a week",
                                                                "3 times weekly",
                                                                "ud",
                                                                "as directed",
                                                                "every [0-9]+((-| - | to )[0-9]+)? (second|minute|hour|day|week|month)s?( and( remove)? at bedtime| and twice at night)?",
                                                                "[0-9]+((-| - | to )[0-9]+)? times? (per |a |each |every )?(second|minute|hour|day|week|month|daily)s?( and( remove)? at bedtime| and twice at night)?",
                                                                "(once|twice)( a| each| every)? (second|minute|hour|day|daily|week(ly)?|month(ly)?)?",
                                                                "once"
            };
        }
        /// <summary>
        /// Meal, time-of-day and condition phrases that follow the frequency; they become
        /// post-frequency text unless they are merged into a daily frequency.
        /// </summary>
        private class MedicationTrigger
        {
            public static List<string> Phrases = new List<string>() {
                                                                        "(with|with or without|before|after|at the start of( a)?|following) (food|breakfast|dinner|supper|(a |the )?(evening )?meals?|or after food|IV therapy|induction of anesthesia)( or milk| and dinner| and( before| at)? bedtime| or a light snack)?",
                                                                        "(in|with)( the)? morning( and evening| and evening meals?| and at noon| and at bedtime| meal( and( with| the)? evening meal))?",
                                                                        "(before|after|prior to) surgery",
                                                                        "at( approximately| in )? the same times? each day( with food)?",
                                                                        "on( an)? empty stomach(,)?( [0-9]+ minutes before breakfast| [0-9]+ hours? before( or [0-9]+ hours after)? a meal)?",
                                                                        "while awake( and at bedtime)?",
                                                                        "until (finished|gone|all taken)",
                                                                        "1 hour before a meal or 2 hours after a meal",
                                                                        "approximately 1 hour before sexual activity",
                                                                        "at bedtime and at least 1 hour after the evening meal",
                                                                        "upon awakening",
                                                                        "and remove at bedtime"
            };
        }
        /// <summary>
        /// PRN phrases, used both in the grammar and in SSPrn's exact, lowercase membership test.
        /// </summary>
        private class Prn
        {
            public static List<string> Phrases = new List<string>() { "as needed", "if needed", "as required", "as needed for" };
        }
        /// <summary>
        /// PRN reasons: Normalize accepts "for X" or "(X)" for a subset of the phrases and returns
        /// the reason's SystemGuid constant or Guid.Empty.
        /// </summary>
        private class MedicationPRNReason
        {
            public static Guid Normalize(string medicationUnit)
            {
                switch (medicationUnit?.ToLower()?.Trim())
                {
                    case "for back pain":
                    case "(back pain)":
                        return SystemGuid.MedicationPRNReason_ForBackPain;

                    case "for headache":
                    case "(headache)":
                        return SystemGuid.MedicationPRNReason_ForHeadache;

                    case "for heartburn":
                    case "(heartburn)":
                        return SystemGuid.MedicationPRNReason_ForHeartburn;

                    case "for pain":
                    case "(pain)":
                        return SystemGuid.MedicationPRNReason_ForPain;

                    case "for anxiety":
                    case "(anxiety)":
                        return SystemGuid.MedicationPRNReason_ForAnxiety;

                    case "for blood pressure":
                    case "for hypertension":
                    case "(blood pressure)":
                    case "(hypertension)":
                        return SystemGuid.MedicationPRNReason_ForBloodPressure;

                    case "for nausea":
                    case "(nausea)":
                        return SystemGuid.MedicationPRNReason_ForNausea;

                    case "for swelling":
                    case "(swelling)":
                        return SystemGuid.MedicationPRNReason_ForSwelling;

                    case "for constipation":
                    case "(constipation)":
                        return SystemGuid.MedicationPRNReason_ForConstipation;

                    case "for nausea/vomiting":
                    case "for nausea and vomiting":
                    case "(nausea/vomiting)":
                    case "(nausea and vomiting)":
                        return SystemGuid.MedicationPRNReason_ForNauseaVomiting;

                    case "for diarrhea":
                    case "(diarrhea)":
                        return SystemGuid.MedicationPRNReason_ForDiarrhea;

                    case "for fever":
                    case "(fever)":
                        return SystemGuid.MedicationPRNReason_ForFever;

                    default:
                        return Guid.Empty;
                }
            }
            /// <summary>
            /// Reasons the grammar accepts, with optional "for " or parentheses. A bare "pain", or
            /// a reason such as "sleep" or "cough" with no Normalize case, keeps its text with an
            /// empty Guid.
            /// </summary>
            public static List<string> Phrases = new List<string>()
            {
                    "(for |\\()?back pain(\\))?",
                    "(for |\\()?headache(\\))?",
                    "(for |\\()?heartburn(\\))?",
                    "(for |\\()?pain(\\))?",
                    "(for |\\()?anxiety(\\))?",
                    "(for |\\()?sleep(\\))?",
                    "(for |\\()?blood pressure(\\))?",
                    "(for |\\()?hypertension(\\))?",
                    "(for |\\()?cholesterol(\\))?",
                    "(for |\\()?high cholesterol(\\))?",
                    "(for |\\()?depression(\\))?",
                    "(for |\\()?nausea(\\))?",
                    "(for |\\()?muscle spasms?(\\))?",
                    "(for |\\()?spasticity(\\))?",
                    "(for |\\()?thyroid replacement(\\))?",
                    "(for |\\()?thyroid(\\))?",
                    "(for |\\()?diabetes(\\))?",
                    "(for |\\()?swelling(\\))?",
                    "(for |\\()?htn(\\))?",
                    "(for |\\()?hyperlipidemia(\\))?",
                    "(for |\\()?gerd(\\))?",
                    "(for |\\()?psychosis(\\))?",
                    "(for |\\()?dementia(\\))?",
                    "(for |\\()?constipation(\\))?",
                    "(for |\\()?nausea/vomiting(\\))?",
                    "(for |\\()?nausea and vomiting(\\))?",
                    "(for |\\()?coughing/wheezing(\\))?",
                    "(for |\\()?coughing and wheezing(\\))?",
                    "(for |\\()?diarrhea(\\))?",
                    "(for |\\()?fever(\\))?",
                    "(for |\\()?chest pain(\\))?",
                    "(for |\\()?cough(\\))?",
                    "(for |\\()?erectile dysfunction(\\))?",
                    "(for |\\()?insomnia(\\))?",
                    "(for |\\()?moderate pain(\\))?",
                    "(for |\\()?severe pain(\\))?",
                    "(for |\\()?wheezing(\\))?",
                    "(for |\\()?wheeze(\\))?",
            };
        }
        /// <summary>
        /// Course lengths such as "for 10 days" or "for a total of five doses"; they always become
        /// post-frequency text.
        /// </summary>
        private class MedicationDuration
        {
            public static List<string> Phrases = new List<string>() { "for( a total of| up to)? ([0-9]+|one|two|three|four|five|six|seven|eight|nine|ten) (second|minute|hour|day|week|month|dose|cycle)s?" };
        }
        /// <summary>
        /// Maximum dose limits such as "not to exceed 8 tablets in 24 hours". The pattern also
        /// absorbs surrounding spaces, commas, semicolons and parentheses, and its text is joined
        /// to EndText without a separator.
        /// </summary>
        private class MaximumDoseRestrictions
        {
            public static List<string> Phrases = new List<string>() { "( |,|\\(|;)*(do not exceed|not to exceed|up to a maximum( dose|  infusion rate)?) (of |a total of )?([0-9.,]+|one|two|three|four|five|six|seven|eight|nine|ten) ?(doses?|grams(/day)?|tablets|tabs|mg(/kg|/day|/hour|/hr|/minute|/min)?|ml(/day|/hour|/hr|/minute|/min)?|meq|units) ?(per|in)? ?([0-9,.]+|one|two|three|four|five|six|seven|eight|nine|ten)? ?(second|minute|hour|hr|day|week|wk|month)?s?( or ([0-9]+|one|two|three|four|five|six|seven|eight|nine|ten) (second|minute|hour|day|week|month)s?( duration)?)?( |,|\\)|;)*" };
        }
        /// <summary>
        /// Closing text: " as directed" and " per package directions" may end with a period, and a
        /// lone period is accepted as well.
        /// </summary>
        private class EndText
        {
            public static List<string> Phrases = new List<string>() { " as directed\\.?", " per package directions\\.?", "\\." };
        }

        /// <summary>
        /// The kind of legacy record that UpdateSigwriterResultsDtoForLegacyHxImport recognized,
        /// which decides the text it parses.
        /// </summary>
        private enum LegacyTypeEnum
        {
            /// <summary>
            /// No legacy pattern was found, and the results DTO is left alone.
            /// </summary>
            None,
            /// <summary>
            /// Free text from a history import, read from FullTextSIG.
            /// </summary>
            HxImport,
            /// <summary>
            /// A record whose SIG XML holds only start text, read from that text box.
            /// </summary>
            RxRefill
        }
    }

    
}
