/*
 * Builds the structured SIG (action, dosage, route, frequency, PRN reason and their SNOMED or NCIt
 * codes) for outgoing prescriptions, checks new prescriptions for recent duplicates, and starts
 * provider directory reconciliation. GetStructuredSigDto drives the SIG path. It first copies the
 * stored medication SIG into a DTO and checks it with IsValidStructuredSIG. If that fails, it
 * re-parses the first SIG detail's e-prescribe direction text. If that also fails, it looks up the
 * newest medication history detail with the same direction and attaches the Sig XML that
 * MedicationHistoryDetailStructuredSIG re-derives from it. The two reconcile methods run the
 * reconciliation either in-process or as a sync task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using cyviRix.Framework.Xml;
using System.Xml;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using V2017071SCRIPT = cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.V2017071SCRIPT;
using V2017071RxMap = cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.V2017071RxMap;
using FrameworkBO.Util.Surescripts;


namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Returns a list of messages for the caller to show. An empty list means either no
        /// duplicate was found or the check did not apply. At most one message is ever added.
        /// </summary>
        public List<string> ValidateDuplicateScript(TransmissionOutbound ob, MessageElectronicTransmissionErrorData messageRx)
        {
            List<string> rtn = new List<string>();

            if (ob == null)
            {
                return rtn;
            }

            // All loading of RelVisitMedication, MedicationSIG and SIGDetail rows happens inside
            // this scope. Every early return below still disposes it, because it is a using block.
            using (var unloadTypeScope = new ObjectContextUnloadType(ob.Context, typeof(RelVisitMedication), typeof(MedicationSIG), typeof(SIGDetail)))
            {
                if (messageRx == null)
                {
                    return rtn;
                }

                // Only new-prescription messages are checked. Any other message type returns the
                // empty list.
                if (SystemGuid.eRxMessageType_new_rx != messageRx.eRxMessageTypeUid)
                {
                    return rtn;
                }

                if (messageRx.RelVisitMedicationUid == Guid.Empty)
                {
                    return rtn;
                }

                RelVisitMedication rvm = new RelVisitMedicationFactory(ob.Context).FindObject(messageRx.RelVisitMedicationUid);

                // A zero drug identifier gives the query nothing meaningful to match on, so the
                // check is skipped.
                if (rvm.MedicationSIG.FDB_MEDID == 0)
                {
                    return rtn;
                }

                // The candidates are the same patient's other non-deleted medications with the
                // same drug id and identical full SIG text, whose overall start date falls within
                // three days either side. For example, a start on the 10th matches starts from the
                // 7th through the 13th, both ends inclusive.
                IEntityObjectList<RelVisitMedication> findRVMs = (new RelVisitMedicationFactory(rvm.Context)
                                                                    .Find("Visit.PatientUid = {0} AND RelVisitMedicationUid != {1} AND IsDelete = {2} AND MedicationSIG.FDB_MEDID = {3} AND MedicationSIG.FullTextSIG = {4} AND MedicationSIG.OverallStartDate >= {5} AND MedicationSIG.OverallStartDate <= {6}",
                                                                        rvm.Visit.PatientUid,
                                                                        rvm.RelVisitMedicationUid,
                                                                        false,
                                                                        rvm.MedicationSIG.FDB_MEDID,
                                                                        rvm.MedicationSIG.FullTextSIG,
                                                                        rvm.MedicationSIG.OverallStartDate.AddDays(-3),
                                                                        rvm.MedicationSIG.OverallStartDate.AddDays(3)));

                foreach (RelVisitMedication ca in findRVMs)
                {
                    // Durations must also agree, and two null durations count as equal. This
                    // catches a repeat only when the duration was copied unchanged as well.
                    if (ca.MedicationSIG.DetailDurationNull == rvm.MedicationSIG.DetailDurationNull)
                    {
                        // A candidate counts only if it is queued for transmission, waiting for an
                        // EPCS signature, or already sent. On top of that, its request must carry
                        // transmission info marked successful. The explicit comparison with true
                        // means only a true value qualifies.
                        if (ca.eRxStatusUid == SystemGuid.eRxQueueForTransmissionStatusUid
                            || ca.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid
                            || ca.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid)
                        {
                            if (true == ca.eRxRequest.TransmissionInfo.Successful)
                            {
                                rtn.Add("Duplicate script detected as transmitted successfully");
                                // The first qualifying candidate ends the search, so later matches
                                // add nothing.
                                return rtn;
                            }
                        }
                    }
                }
            }

            return rtn;
        }

        // validation of results returned by parser, and of data existing in database.
        private bool IsValidStructuredSIG(RxStructuredSIGDto ss)
        {
            // A null DTO is invalid, which lets callers pass results from either builder straight
            // in.
            if (ss == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.Action))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.ActionSnomedConceptID))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.Route))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.RouteSnomedConceptID))
            {
                return false;
            }

            // The suppress flags are compared as text, so only the exact string "True" rejects the
            // SIG here.
            if (ss.DosageSuppress == "True")
            {
                return false;
            }

            // dosage quantity might be empty

            if (ss.FrequencySuppress == "True")
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.FrequencySnomedTerm))
            {
                return false;
            }

            if (string.IsNullOrEmpty(ss.FrequencySnomedConceptID))
            {
                return false;
            }

            // Each frequency type has its own required fields. "Frequency" and "Interval" need at
            // least one of doses-per-day or numeric value. "RangeInterval" needs both a minimum
            // and a maximum. Any other value, including null, adds no requirement.
            switch (ss.FrequencyInstructionsType)
            {
                case "Frequency":
                case "Interval":
                    {
                        // either an actual numeric value, or something to put into Freqeuncy/NumericValue (as text)
                        if (string.IsNullOrEmpty(ss.FrequencyDosesPerDay) && string.IsNullOrEmpty(ss.FrequencyNumericValue))
                        {
                            return false;
                        }
                        break;
                    }

                case "RangeInterval":
                    {
                        if (string.IsNullOrEmpty(ss.FrequencyRangeMinValue))
                        {
                            return false;
                        }
                        if (string.IsNullOrEmpty(ss.FrequencyRangeMaxValue))
                        {
                            return false;
                        }
                        break;
                    }

                // None, PRN
                default: break;
            }

            // Supply might be empty

            return true;
        }

        /// <summary>
        /// Copies the stored SIG into the DTO, taking dosage, action and frequency from the first
        /// SIG detail and route from the SIG itself. Every value goes through Scrub, the same
        /// helper the parser path uses, so the two DTOs can be compared field by field as strings.
        /// </summary>
        private RxStructuredSIGDto StructuredSIGFromRelVisitMedication(RelVisitMedication rvm)
        {
            if (rvm == null)
            {
                return null;
            }

            SIGDetail sig = rvm.MedicationSIG.FirstSIGDetail;

            ListMedicationRoute route = rvm.MedicationSIG.GetRoute();
            ListMedicationAction action = sig.GetAction();
            ListMedicationUnit dosageUnit = sig.GetDosageUnit();
            ListMedicationFrequency frequency = sig.GetFrequency();

            // The PRN reason is read only when the medication actually has a SIG identifier;
            // otherwise it stays null and both PRN fields are scrubbed from null.
            ListMedicationPRNReason prnReason = (rvm == null || rvm.MedicationSIGUid == Guid.Empty) ? null : rvm.MedicationSIG.MedicationPRNReason;


            // Both suppress flags come from the same free-form-text check, so they always agree.
            // Frequency text prefers the patient instructions and falls back to the frequency's
            // name. Doses per day is trimmed by SurescriptsNumericTrim only when a value is
            // present.
            RxStructuredSIGDto rtn = new RxStructuredSIGDto
            {
                Duration = Scrub(sig.DurationNull),
                Route = Scrub(rvm.MedicationSIG.Route),
                RouteSnomedConceptID = Scrub(route?.SnomedConceptID),
                Action = Scrub(action?.Name),
                ActionSnomedConceptID = Scrub(action?.SnomedConceptID),
                DosageSuppress = Scrub(HasFreeFormTextInSig(sig)),
                DosageQuantity = Scrub(sig.DosageQuantityTrim),
                DosageUnit = Scrub(sig.DosageUnit),
                DosageUnitCode = Scrub(dosageUnit?.NCItCode),
                FrequencySuppress = Scrub(HasFreeFormTextInSig(sig)),
                FrequencySnomedTerm = Scrub(frequency?.Description?.term),
                FrequencySnomedConceptID = Scrub(frequency?.SnomedConceptID),
                FrequencyNumericValue = Scrub(frequency?.NumericValueNull),
                FrequencyDosesPerDay = Scrub(frequency?.DosesPerDayNull == null ? null : SIGDetail.SurescriptsNumericTrim(frequency?.DosesPerDay.ToString())),
                FrequencyRangeMinValue = Scrub(frequency?.RangeMinValueNull),
                FrequencyRangeMaxValue = Scrub(frequency?.RangeMaxValueNull),
                FrequencyInstructionsType = Scrub(frequency?.InstructionsType),
                Frequency = Scrub(frequency?.PatientInstructions ?? frequency?.Name),
                PRNReason = Scrub(prnReason?.Name),
                PRNSnomedConceptID = Scrub(prnReason?.SnomedConceptID),
            };

            return rtn;
        }

        /// <summary>
        /// Parses the direction text and resolves each normalized match to its list entry. It
        /// returns null whenever a required entry cannot be resolved, which sends
        /// GetStructuredSigDto on to its history fallback.
        /// </summary>
        private RxStructuredSIGDto StructuredSIGFromParser(ObjectContext oc, string direction, string duration)
        {
            RxParseDirectionDto rpd = _rxParseDirectionService.InstructionPrnRouteFromParser(oc, direction);

            if (rpd == null)
            {
                return null;
            }

            // Any text the parser could not place (before, between or after the recognised parts)
            // sets this flag. The flag then feeds both suppress fields, because the leftover text
            // is not carried into the structured SIG.
            bool ignoredPost = false;

            if (!string.IsNullOrEmpty(rpd.StartText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostActionText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostDosageQuantityText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostDosageUnitText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostRouteText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostFrequencyText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.PostPrnText))
            {
                ignoredPost = true;
            }
            if (!string.IsNullOrEmpty(rpd.EndText))
            {
                ignoredPost = true;
            }

            // Each lookup runs only for a non-empty normalized uid; an empty uid leaves that entry
            // null.
            ListMedicationRoute route = (rpd.NormalizedRouteUid == Guid.Empty) ? null : new ListMedicationRouteFactory(oc).FindObject(rpd.NormalizedRouteUid);
            ListMedicationAction action = (rpd.NormalizedActionUid == Guid.Empty) ? null : new ListMedicationActionFactory(oc).FindObject(rpd.NormalizedActionUid);
            ListMedicationUnit dosageUnit = (rpd.NormalizedDosageUnitUid == Guid.Empty) ? null : new ListMedicationUnitFactory(oc).FindObject(rpd.NormalizedDosageUnitUid);
            ListMedicationFrequency frequency = (rpd.NormalizedFrequencyUid == Guid.Empty) ? null : new ListMedicationFrequencyFactory(oc).FindObject(rpd.NormalizedFrequencyUid);
            ListMedicationPRNReason prnReason = (rpd.NormalizedPRNReasonUid == Guid.Empty) ? null : new ListMedicationPRNReasonFactory(oc).FindObject(rpd.NormalizedPRNReasonUid);

            // Route, action, dosage unit and frequency are all required, so any unresolved one
            // rejects the whole parse.
            if (route == null)
            {
                return null;
            }
            if (action == null)
            {
                return null;
            }
            if (dosageUnit == null)
            {
                return null;
            }
            if ((frequency == null))
            {
                return null;
            }
            // A PRN reason is optional, but two cases still reject. One is the parser finding PRN
            // text it could not normalize. The other is a resolved reason that has no SNOMED
            // concept id.
            if (prnReason == null)
            {
                if (!string.IsNullOrEmpty(rpd.PRNReason))
                {
                    return null;
                }
            } else
            {
                if (string.IsNullOrEmpty(prnReason.SnomedConceptID))
                {
                    return null;
                }
            }

            RxStructuredSIGDto rtn = new RxStructuredSIGDto
            {
                // based on position alone in the direction
                Duration = duration,

                // from parser - may blow up for PI
                Route = Scrub(rpd.Route),
                RouteSnomedConceptID = Scrub(route.SnomedConceptID),

                // algo matched
                Action = Scrub(action.Name),
                ActionSnomedConceptID = Scrub(action.SnomedConceptID),

                // suppression determined by "post text", which in turn is ignored for structuredSIG
                DosageSuppress = Scrub(ignoredPost),
                DosageQuantity = Scrub(rpd.NormalizedDosageQuantity),
                DosageUnit = Scrub(rpd.DosageUnit),
                DosageUnitCode = Scrub(dosageUnit.NCItCode),
                FrequencySuppress = Scrub(ignoredPost),

                // direct from DB
                FrequencySnomedTerm = Scrub(frequency.Description?.term),
                FrequencySnomedConceptID = Scrub(frequency.SnomedConceptID),
                FrequencyNumericValue = Scrub(frequency.NumericValueNull),
                FrequencyDosesPerDay = Scrub(frequency.DosesPerDayNull == null ? null : SIGDetail.SurescriptsNumericTrim(frequency.DosesPerDay.ToString())),
                FrequencyRangeMinValue = Scrub(frequency.RangeMinValueNull),
                FrequencyRangeMaxValue = Scrub(frequency.RangeMaxValueNull),
                FrequencyInstructionsType = Scrub(frequency.InstructionsType),
                // from parser - may blow up for PI
                Frequency = Scrub(rpd.Frequency),

                // may be null - not required
                PRNReason = Scrub(prnReason?.Name),
                PRNSnomedConceptID = Scrub(prnReason?.SnomedConceptID),
            };

            return rtn;
        }

        
        /// <summary>
        /// Returns null only when there is no medication. In every other case it returns either a
        /// validated DTO or the stored DTO, possibly with history Sig XML attached.
        /// </summary>
        public RxStructuredSIGDto GetStructuredSigDto(RelVisitMedication rvm)
        {
            RxStructuredSIGDto relVisitMedicationSIG = StructuredSIGFromRelVisitMedication(rvm);

            // getting this didn't raise any alarms
            if (relVisitMedicationSIG == null)
            {
                return null;
            }

            // Stored data that passes validation wins, and the parser is never run.
            if (IsValidStructuredSIG(relVisitMedicationSIG))
            {
                return relVisitMedicationSIG;
            }

            // if RxVisitMedication didn't work, we need the SIGDetail.DirectionEPrescribe
            // for repeating use in a parser
            string directionEPrescribe = rvm?.MedicationSIG?.FirstSIGDetail?.DirectionEPrescribe;

            // With no direction text there is nothing to parse or look up, so the stored DTO goes
            // back unvalidated.
            if (string.IsNullOrEmpty(directionEPrescribe))
            {
                // return before this change
                return relVisitMedicationSIG;
            }

            RxStructuredSIGDto sigParser = StructuredSIGFromParser(rvm.Context, directionEPrescribe, relVisitMedicationSIG.Duration);

            if (sigParser != null)
            {
                // The parser result is accepted only if it agrees with the stored quantity, unit
                // code and route concept, where each stored value is either equal or empty. For
                // example, stored "2" with parsed "2" passes, stored empty with parsed "1" passes,
                // and stored "2" with parsed "1" rejects. The result must then validate on its
                // own.
                if (sigParser.DosageQuantity == relVisitMedicationSIG.DosageQuantity || string.IsNullOrEmpty(relVisitMedicationSIG.DosageQuantity))
                {
                    if (sigParser.DosageUnitCode == relVisitMedicationSIG.DosageUnitCode || string.IsNullOrEmpty(relVisitMedicationSIG.DosageUnitCode))
                    {
                        if (sigParser.RouteSnomedConceptID == relVisitMedicationSIG.RouteSnomedConceptID || string.IsNullOrEmpty(relVisitMedicationSIG.RouteSnomedConceptID))
                        {
                            if (IsValidStructuredSIG(sigParser))
                            {
                                return sigParser;
                            }
                        }
                    }
                }
            }

            // The Parser sometimes cannot handle directions from some EHR vendors.

            // We 'learned' (stored) a version of the parser output from eRxMedicationHistory 
            // that is available in eRxMedicationHistoryDetail.BenefitsXML and .MedicationXML.  
            // The VisitMedication is marked as eRxMedicationHistoryDetail
            // These contain versions of what ClearingHouse or Vendor could relay, 
            // and what Health Plan can relay

            DynamicQualifier qual = new DynamicQualifier();
            // Matches history rows whose recorded structured direction equals this direction text.
            // Only the most recently modified row is fetched.
            qual.AppendCondition("StructuredSIGDirection", directionEPrescribe);

            var fetchMHD = new FetchSpecification<eRxMedicationHistoryDetail>(rvm.Context)
            {
                Qualifier = qual.Qualifer,
                SortOrderings = new Neo.Core.PropertyComparer[]
                {
                    new Neo.Core.PropertyComparer("LastModifiedDate", SortDirection.Descending),
                },
                FetchLimit = 1
            };

            IEntityObjectList<eRxMedicationHistoryDetail> findMHD = fetchMHD.GetObjects(false);

            if (findMHD.Any())
            {
                (string, string) tpl = MedicationHistoryDetailStructuredSIG(findMHD[0]);

                string usedDirection = tpl.Item1;
                string structuredSIGJson = tpl.Item2;

                // confirming we have the same text previously parsed by the Parser.
                // When we do, it means the Parser has been wrong, and the previous output is better
                if (usedDirection == directionEPrescribe)
                {
                    if (!string.IsNullOrEmpty(structuredSIGJson))
                    {
                        // The returned DTO is still the stored one that failed validation. It now
                        // also carries the Sig element's outer XML from the history row.
                        relVisitMedicationSIG.XmlStructuredSIG = structuredSIGJson;
                    }
                }
            }

            // This point is reached when the parser result was missing or rejected. If no history
            // row matched, the stored DTO comes back unchanged.
            return relVisitMedicationSIG;
        }

        /// <summary>
        /// Returns the direction text the parser derives from a history row, together with the
        /// outer XML of that row's Sig element. It returns (null, null) when inputs are missing,
        /// the version is not handled, the parse yields nothing, or anything throws. On success it
        /// also assigns the derived direction and the original directions onto the row object
        /// passed in.
        /// </summary>
        public (string, string) MedicationHistoryDetailStructuredSIG(eRxMedicationHistoryDetail mhd)
        {
            // as it says, if we can't do it, we don't.
            try
            {
                if (mhd == null)
                {
                    return (null, null);
                }

                if (string.IsNullOrEmpty(mhd.MedicationXML))
                {
                    return (null, null);
                }

                if (string.IsNullOrEmpty(mhd.BenefitsXML))
                {
                    return (null, null);
                }

                // fastest string check for "sortability" of results
                if (mhd.MedicationXML.Contains("<Instruction>"))
                {
                    XmlDocument mxd = new XmlDocument();
                    XmlDocument sxd = new XmlDocument();

                    mxd.LoadXml(mhd.MedicationXML);
                    // Removing the default SCRIPT namespace lets the namespace-free XPath
                    // "/RxHistoryResponse" match the root.
                    sxd.LoadXml(mhd.BenefitsXML.Replace(" xmlns=\"http://www.ncpdp.org/schema/SCRIPT\"", ""));

                    XmlNode mxn = mxd.SelectSingleNode("/MedicationDispensed");
                    XmlNode sxn = sxd.SelectSingleNode("/RxHistoryResponse");

                    // there are hundreds of versions of the SCRIPT format. Only "v2017071" is worth our time
                    if (sxd.SelectSingleNode("/RxHistoryResponse[@DatatypesVersion='20170715']") != null)
                    {
                        // ReconstructMessage combines the response node with the
                        // dispensed-medication node into one message string. That string is
                        // deserialized into the 2017071 SCRIPT type and mapped to the common
                        // RxMessage shape.
                        RxMessage<RxHistoryResponse> rxresponse = V2017071RxMap.RxMessageMapFromNCPDP<RxHistoryResponse>.MapToRxMessage(
                            XElementObjectSerializer.FromXmlString<V2017071SCRIPT.MessageType>(
                                eRxMedicationHxItemV6R1.ReconstructMessage(
                                    sxn,
                                    mxn
                                    )
                                )
                            );

                        // Only the first medication is used. An empty medication list makes the
                        // index throw, and the catch below turns that into (null, null).
                        RxMedicationWithType rxmed = rxresponse?.Body?.RxMedication?[0];

                        RxParseDirectionDto rpd = _rxParseDirectionService.InstructionStructuredSIGFromParser(mhd.Context, rxmed);
                        if (rpd != null)
                        {
                            string usedSig = _rxParseDirectionService.SigTextFromDto(mhd.Context, rpd);

                            if (!string.IsNullOrEmpty(usedSig))
                            {
                                // Each value is assigned only when it differs, so an unchanged row
                                // gets no property writes.
                                if (mhd.StructuredSIGDirection != usedSig)
                                {
                                    mhd.StructuredSIGDirection = usedSig;
                                }

                                if (mhd.SigTextDirection != rxmed.Directions)
                                {
                                    mhd.SigTextDirection = rxmed.Directions;
                                }

                                return (usedSig, mxn.SelectSingleNode("Sig")?.OuterXml);
                            }
                        }
                    }
                }
            } catch
            {
                return (null, null);
            }

            return (null, null);
        }

        /// <summary>
        /// Runs the reconciliation in a dedicated object context named after this method. The
        /// context is disposed when the call ends. True means it finished without throwing; any
        /// exception yields false.
        /// </summary>
        public bool ReconcileRelSenderDirectAddress_Server(IDBContext dbContext)
        {
            if (dbContext == null)
            {
                return false;
            }

            try
            {
                using (var dedicated = dbContext.GetObjectContext(nameof(PrescribeService) + ".ReconcileRelSenderDirectAddress"))
                {
                    ReconcileProviderDirectory.ReconcileRelSenderDirectAddress(dedicated);
                    return true;
                }
            } catch
            {
                return false;
            }
        }

        public bool ReconcileRelSenderDirectAddress_Client(PRMServerContext serverContext)
        {
            if (serverContext == null)
            {
                return false;
            }

            try
            {
                // Without a client runtime context the code is already server-side, so it calls
                // the server method directly against the PRM database.
                if (ClientRuntimeContext.CurrentRuntimeContext == null)
                {
                    return ReconcileRelSenderDirectAddress_Server(serverContext.PrmDatabase);
                } else
                {
                    // On a client, a sync task invokes the server method by name on
                    // PrescribeService. Renaming ReconcileRelSenderDirectAddress_Server therefore
                    // relies on nameof to keep this lookup matching.
                    return cyviRix.Framework.Service.SyncTaskManagerClient.StartSyncTaskWithMethod<bool>(serverContext, typeof(PrescribeService), nameof(ReconcileRelSenderDirectAddress_Server));
                }
            } catch
            {
                return false;
            }
        }
    }
}
