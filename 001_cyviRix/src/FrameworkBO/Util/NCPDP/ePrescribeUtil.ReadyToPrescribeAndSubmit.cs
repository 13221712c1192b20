/*
 * Sorts a visit's medications into prescribable, ready-to-prescribe, controlled and electronically
 * prescribable groups, and builds the electronic prescription request for them. Two filters run
 * through almost every method: administered or revised medications are excluded, and so are
 * sample-given ones when the practice does not print sample prescriptions. The counting methods
 * feed the completion checks, which block a visit until every countable medication is marked ready
 * and any voice dictation is transcribed. MarkReadyToPrescribe returns the medications it changed
 * so that CancelMarkReadyToPrescribe can undo exactly those. SubmitERx builds one shared XML
 * header and hands a copy of it to GenerateERxMessage for each medication it sends.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using Neo.Framework;
using Neo.Core;

using cyviRix.Prm.BusinessObject;
using AppService.Core;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        public static bool ReadyToPrescribedItemHasControlledDrug(Visit vis, Hashtable controlledDrugs)
        {
            // Fills the caller's table with one entry per schedule label, each holding a list of
            // drug names, for unmarked, non-excluded controlled drugs that cannot go out
            // electronically.
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                if (!rvm.ReadyToPrescribe && !ExcludeFromReadyToPrescribe(rvm) && !excludeFromReadyToPrescribeIfSampleGiven(rvm) && rvm.MedicationSIG.IsControlledDrug)
                {
                    ProviderDirectory providerDirectory = ProviderDirectory.GetProviderDirectory(rvm.MedicationSIG.Provider, vis.ServiceSiteUid);
                    // A drug is listed when the prescriber has no directory entry for this service
                    // site or is not EPCS-enabled, or when the pharmacy or its master pharmacy
                    // record is missing or is not an EPCS pharmacy.
                    if (providerDirectory == null || !providerDirectory.IsEPCSEnabled || rvm.Pharmacy == null || rvm.Pharmacy.MasterPharmacyUid == Guid.Empty || !rvm.Pharmacy.MasterPharmacy.IsEPCSPharmacy)
                    {
                        // Add controlled drug to the collection.

                        string key = "";
                        // Digits 1 to 5 become Roman numerals, so "2" gives the key "Schedule
                        // II:". Any other value is used as it stands, and null gives "Schedule :".
                        switch (rvm.MedicationSIG.ScheduleEPCS)
                        {
                            case "1":
                                key = "I";
                                break;
                            case "2":
                                key = "II";
                                break;
                            case "3":
                                key = "III";
                                break;
                            case "4":
                                key = "IV";
                                break;
                            case "5":
                                key = "V";
                                break;
                            default:
                                key = rvm.MedicationSIG.ScheduleEPCS;
                                break;
                        }
                        key = string.Format("Schedule {0}:", key);
                        if (!controlledDrugs.ContainsKey(key))
                        {
                            controlledDrugs.Add(key, new ArrayList());
                        }

                        ArrayList drugs = (ArrayList)controlledDrugs[key];
                        // Names are appended without a duplicate check, so the same drug can
                        // appear twice under one schedule.
                        drugs.Add(rvm.MedicationSIG.Name);
                    }
                }
            }
            // Tests the whole table, so entries it held before the call also make this return
            // true.
            if (controlledDrugs.Count > 0) return true;
            return false;
	    }

        public static bool PrescribedItemHasControlledDrug(Visit vis)
        {
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Uses the same filter as the method above but skips the EPCS provider and
                // pharmacy checks, so any unmarked, countable controlled drug is enough.
                if (!rvm.ReadyToPrescribe && !ExcludeFromReadyToPrescribe(rvm) && !excludeFromReadyToPrescribeIfSampleGiven(rvm) && rvm.MedicationSIG.IsControlledDrug) return true;
            }

            return false;	    
	    }

        public static string ReasonVisitCantBeCompleted(Visit vis)
        {
            // Prescriptions are checked before dictation, so only the first blocking reason is
            // reported. A null result means the visit can be completed.
            if (HasNotReadyToPrescribeItems(vis)) return "Cannot complete note there is a prescription(s) ready to prescribe.";
            if (vis.VoiceAttachmentUid != System.Guid.Empty && !vis.VoiceAttachment.ReadyToTranscribe) return "Cannot complete note there is voice dictation ready to be transcribed.";
            return null;
        }

        public static bool VisitCanBeCompleted(Visit vis)
        {
            return ReasonVisitCantBeCompleted(vis) == null;
        }

        public static List<RelVisitMedication> MarkReadyToPrescribe(Visit vis)
        {
            List<RelVisitMedication> markedItems = new List<RelVisitMedication>();
            
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Marks each countable medication that is not yet ready. The result of
                // ePrescribeStatus is ignored here.
                if (!rvm.ReadyToPrescribe && !ExcludeFromReadyToPrescribe(rvm) && !excludeFromReadyToPrescribeIfSampleGiven(rvm))
                {
                    rvm.ReadyToPrescribe = true;
                    ePrescribeStatus(rvm, true);
                    markedItems.Add(rvm);
                }
            }
           // Keep this list, because CancelMarkReadyToPrescribe undoes only the medications in it
           // and leaves medications that were ready before untouched.
           return markedItems;
        }

        public static void CancelMarkReadyToPrescribe(List<RelVisitMedication> markedItems)
        {
            foreach (RelVisitMedication rvm in markedItems)
            {
                // Clears the ready and prescribed flags and nulls the eRx status.
                rvm.ReadyToPrescribe = false;
                rvm.Prescribed = false;
                rvm.SetProperty("eRxStatusUid", null);
            }
        }

        internal static bool excludeFromReadyToPrescribeIfSampleGiven(RelVisitMedication rvm)
        {
            // A missing SIG or a medication with no sample given is never excluded. A sample-given
            // medication is excluded only when the practice's PrintSampleRx setting is off.
            if ((rvm.MedicationSIG == null) || !rvm.MedicationSIG.IsSampleGiven) return false;
            return !PracticeSettings.GetPracticeSettings(rvm.Context, true).PrintSampleRx;
        }

        internal static bool ExcludeFromReadyToPrescribe(RelVisitMedication rvm)
        {
            // A medication without a SIG is kept. Otherwise it is excluded when it was
            // administered in the office or has been revised.
            if (rvm.MedicationSIG == null) return false;
            return rvm.MedicationSIG.IsAdministered || rvm.MedicationSIG.IsRevised;
        }

        public static List<Guid> PrintRelVisitMedication(Visit vis)
        {
            List<Guid> relVisitMedicationList = new List<Guid>();
            if (vis.RelVisitMedicationVisit.Count > 0)
            {
                // Selects medications marked ready in memory that are not prescribed, not deleted,
                // not queued for transmission, and not administered or revised. It returns their
                // Uids, or an empty list when the visit has no medications.
                IEntityObjectList<RelVisitMedication> tmp = vis.RelVisitMedicationVisit.Find("ReadyToPrescribe = {0} AND Prescribed = {1} AND IsDelete = {2} AND eRxStatusUid != {3} AND ReadyToPrescribeChangedInMemory = {4} AND MedicationSIG.IsAdministered = {5} AND MedicationSIG.IsRevised = {6}",
                    true,
                    false,
                    false,
                    SystemGuid.eRxQueueForTransmissionStatusUid,
                    true,
                    false,
                    false);
                foreach (RelVisitMedication rvm in tmp)
                {
                    relVisitMedicationList.Add(rvm.RelVisitMedicationUid);
                }
            }
            return relVisitMedicationList;
        }

        public static int PrescriptionCount(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Counts every medication that passes both exclusion filters. Deleted and already
                // prescribed ones are not filtered out here.
                if (!ExcludeFromReadyToPrescribe(rvm) && !excludeFromReadyToPrescribeIfSampleGiven(rvm)) ret++;
            }
            return ret;
        }

        public static int EPrescriptionCount(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Counts medications for which ePrescribeStatus, called with a set flag of true,
                // returns true.
                if (ePrescribeStatus(rvm, true)) ret++;
            }

            return ret;
        }

        public static int EPrescriptionCountWithoutReadyToPrescribe(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Same count with a third argument of false.
                if (ePrescribeStatus(rvm, true, false)) ret++;
            }

            return ret;
        }

        public static int NonEPrescriptionCount(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                if (ePrescribeStatus(rvm, false)) ret++;
            }

            // Subtracts from PrescriptionCount the number of all medications for which
            // ePrescribeStatus with false returns true. For example, 5 countable medications with
            // 2 such results gives 3.
            return PrescriptionCount(vis) - ret;
        }

        public static int ReadyToPrescribeCount(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                if (rvm.ReadyToPrescribe && !ExcludeFromReadyToPrescribe(rvm) && !excludeFromReadyToPrescribeIfSampleGiven(rvm)) ret++;
            }

            return ret;
        }

        public static int UnprescribedCount(Visit vis)
        {
            int ret = 0;
            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                // Counts medications marked ready that are not deleted, not excluded and not yet
                // prescribed, and for which ePrescribeStatus with false returns false.
                if (rvm.ReadyToPrescribe && !ePrescribeStatus(rvm, false) && !rvm.IsDelete && !ExcludeFromReadyToPrescribe(rvm) && !rvm.Prescribed) ret++;
            }
            return ret;
        }

        public static bool HasNotReadyToPrescribeItems(Visit vis)
        {
            // True when some countable medication is not yet marked ready. For example, 3
            // countable medications with 2 marked ready gives 3 != 2, which is true.
            return PrescriptionCount(vis) != ReadyToPrescribeCount(vis);
        }

        public static bool SubmitERx(Visit vis, System.Guid authorizingPrescriberAgentUid, List<RelVisitMedication> eRxMeds, bool assignRelVisitMedicationUid2eRxOutboundUid = false)
        {
            // Passes -1 as the sequential number.
            return SubmitERx(vis, authorizingPrescriberAgentUid, -1, eRxMeds, assignRelVisitMedicationUid2eRxOutboundUid);
        }

        public static bool SubmitERx(Visit vis, System.Guid authorizingPrescriberAgentUid, int sequentialNumber, List<RelVisitMedication> eRxMeds, bool assignRelVisitMedicationUid2eRxOutboundUid = false, RelVisitMedication restrictGenerateToRelVisitMedication = null)
        {
            // Nothing is built when no medication qualifies for e-prescribing. Returns true only
            // if every medication sent ends up Prescribed.
            if (EPrescriptionCount(vis) == 0) return false;
            
            bool ret = true;
            
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<eRx/>");

            Provider prescriber = null;
            if (vis.RelVisitMedicationVisit.Count >= 1)
            {
                // The prescriber is taken from the first medication's SIG. The branch below falls
                // back to the visit provider, or to the rendering provider when one is set,
                // differs from the visit provider and can sign prescriptions.
                prescriber = vis.RelVisitMedicationVisit[0].MedicationSIG.Provider;
            }
            else
            {
                prescriber = vis.Provider;
                if (!vis.IsDBNullValue("RenderingProviderUid"))
                {
                    if (!vis.ProviderUid.Equals(vis.RenderingProviderUid) && (vis.RenderingProvider.CanSignRx))
                    {
                        prescriber = vis.RenderingProvider;
                    }
                }
            }

            // An agent element is added only when the authorizing person is set, is someone other
            // than the prescriber, and is found in the context.
            if (!authorizingPrescriberAgentUid.Equals(Guid.Empty) && !authorizingPrescriberAgentUid.Equals(prescriber.PersonUid))
            {
                Person authPrescriber = (Person) vis.Context.GetObjectFromTable("Person", authorizingPrescriberAgentUid);

                if (authPrescriber != null)
                {
                    System.Xml.XmlElement agent = doc.CreateElement("agent");
                    agent.SetAttribute("uid", authorizingPrescriberAgentUid.ToString());
                    agent.SetAttribute("lastName", authPrescriber.LastName);
                    agent.SetAttribute("firstName", authPrescriber.FirstName);
                    agent.SetAttribute("middleName", authPrescriber.MiddleName);
                    agent.SetAttribute("prefix", authPrescriber.Prefix);
                    agent.SetAttribute("suffix", authPrescriber.Suffix);

                    doc.DocumentElement.AppendChild(agent);
                }
            }

            doc.DocumentElement.AppendChild(prescriber.CreateProviderERxNode(doc, vis.ServiceSite));

            XmlNode supervisingProvider = null;
            if (!vis.IsDBNullValue("SupervisingProviderUid"))
            {
                // An explicit supervising provider on the visit is tried first. If it yields no
                // node, the prescriber's default supervisor for the service site is used, and if
                // that is also null no supervisor element is written.
                supervisingProvider = prescriber.CreateSupervisorERxNode(doc, vis.SupervisingProviderUid, vis.ServiceSite);
            }
            if (supervisingProvider == null)
            {
                supervisingProvider = prescriber.CreateSupervisorERxNode(doc, vis.ServiceSite);
            }
            if (supervisingProvider != null) doc.DocumentElement.AppendChild(supervisingProvider);


            doc.DocumentElement.AppendChild(vis.Patient.CreatePatientERxNode(doc));

            // Up to two diagnoses in ascending DisplayOrder fill ICD9Code1 and ICD9Code2. The
            // element is appended even when the visit has no diagnoses.
            IEntityObjectList<VisitDiagnosis> vdiags = vis.VisitDiagnosisVisit.GetSortedList("DisplayOrder", Neo.Core.SortDirection.Ascending);
            System.Xml.XmlElement diags = doc.CreateElement("diagnosisCode");
            if (vdiags.Count >= 1)
            {
                diags.SetAttribute("ICD9Code1", vdiags[0].Diagnosis.Code9);
                if (vdiags.Count >= 2)
                {
                    diags.SetAttribute("ICD9Code2", vdiags[1].Diagnosis.Code9);
                }
            }
            doc.DocumentElement.AppendChild(diags);

            bool faxControlledSubstances = PracticeSettings.GetPracticeSettings(vis.Context, true).FaxControlledSubstances;

            foreach (RelVisitMedication rvm in vis.RelVisitMedicationVisit)
            {
                if (restrictGenerateToRelVisitMedication != null && rvm != restrictGenerateToRelVisitMedication) continue;
                // Since && binds before ||, a medication is sent when it is fax-type and the
                // practice faxes controlled substances, when it is not a controlled drug, or when
                // it is signed. Other controlled drugs are skipped and do not affect the result.
                if (rvm.IsePrescribingTypeFax && faxControlledSubstances ||
                    !rvm.MedicationSIG.IsControlledDrug ||
                    rvm.HasSignature)
                {
                    // Each message gets its own deep copy of the shared header, so changes made to
                    // one copy do not reach the root or the other messages.
                    GenerateERxMessage(rvm, doc.DocumentElement.CloneNode(true), sequentialNumber, assignRelVisitMedicationUid2eRxOutboundUid);

                    // Whether the medication counts as sent is read from its Prescribed flag after
                    // generation. One unprescribed medication makes the whole call return false,
                    // while prescribed ones are collected when a list is given.
                    if (!rvm.Prescribed)
                    {
                        ret = false;
                    }
                    else
                    {
                        if (eRxMeds != null)
                            eRxMeds.Add(rvm);
                    }
                }
            }
            return ret;
        }

        #region NON B/O STUFF

        public static bool ePrescribeStatus(RelVisitMedication rvm, bool bSet)
        {
            // Passes true as the third argument to the three-argument overload.
            return ePrescribeStatus(rvm, bSet, true);
        }

        #endregion

    }
}
