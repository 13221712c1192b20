/*
 * Decides whether a visit medication can go out by e-prescribing or by fax, and records the first
 * blocking reason as a status id on the order. ePrescribeStatus runs a fixed chain: sample given,
 * pharmacy present, clearinghouse present, Surescripts NEWRX capability, and the fax route with
 * its own checks. The eRx route then checks SIG count, NDC, provider enrollment, directory link,
 * clearinghouse state and SIG content. The bool result is worked out from the stored status
 * together with ReadyToPrescribe and IsAdministered. The two-argument GenerateERxMessage forwards
 * to a fuller overload.
 */
using cyviRix.Prm.BusinessObject;
using System;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        #region ERx Status

        /// <summary>
        /// Recomputes eRxStatusUid only when bSet is true and the order is not yet prescribed. The
        /// checks run in order and the first one that fails sets the status, so moving a branch
        /// changes which problem is reported. The return value reads the stored status either way.
        /// </summary>
        public static bool ePrescribeStatus(RelVisitMedication rvm, bool bSet, bool includeReadyToPrescribe)
        {
            // Prescribed orders keep whatever status they already hold. With bSet false nothing is
            // written, so the return value reflects a status set earlier.
            if (bSet && !rvm.Prescribed)
            {
                SIGDetail sd = null;

                // Only the first SIG detail is checked. sd stays null when there is none.
                if (rvm.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                {
                    sd = rvm.MedicationSIG.SIGDetailMedicationSIG[0];
                }

                // Sample given is checked before any pharmacy check, so a sample with no pharmacy
                // still gets the sample status.
                if (rvm.MedicationSIG.IsSampleGiven)
                {
                    rvm.eRxStatusUid = new Guid("11DAA2DF-74AC-4DAA-99EF-E68C49FC1FFE"); //"Sample Medication"
                }
                else if (rvm.Pharmacy == null)
                {
                    // Once past this branch and the next, Pharmacy, MasterPharmacy and its
                    // PharmacyClearinghouse are all non-null. The later branches rely on this when
                    // they read them without checks.
                    rvm.eRxStatusUid = new Guid("7A02A2D2-8FC3-45B5-BB07-380BAFAA4508"); //"A pharmacy must be selected for each medication chosen"
                }
                else if (rvm.Pharmacy.MasterPharmacy == null || rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouse == null)
                {
                    rvm.eRxStatusUid = new Guid("6B77E746-75B0-4CB1-910A-67CF053A92F8"); //Pharmacy Clearinghouse ...
                }
                else if (rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid == SystemGuid.PharmacyClearinghouseSureScriptsUid &&
                    rvm.Pharmacy.MasterPharmacy.ServiceLevelCodeNull.HasValue && (rvm.Pharmacy.MasterPharmacy.ServiceLevelCode & 1) != 1) //Not a NEWRX capable pharmacy
                {
                    // Reached only for the Surescripts clearinghouse with a service level code
                    // whose lowest bit is clear. Code 6 (binary 110) gives 6 & 1 = 0 and lands
                    // here, while code 7 gives 1 and falls through. A null code skips this branch
                    // entirely. It sets the same status id as the clearinghouse branch above.
                    rvm.eRxStatusUid = new Guid("6B77E746-75B0-4CB1-910A-67CF053A92F8");
                }
                else if (rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid == SystemGuid.PharmacyClearinghouseFaxUid) //Pharmacy is FAX only
                {
                    // Starts at Pending Transmission, and each fax check below may replace it. If
                    // none fails, the order stays queued for fax.
                    rvm.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid; //"Pending Transmission"
                    // Fax checks run in this order: provider fax permission, then a fax number on
                    // the pharmacy, then drug details from the first SIG detail.
                    if (!rvm.MedicationSIG.Provider.IsFaxPrescribingEnabled)
                    {
                        rvm.eRxStatusUid = new Guid("B1B57FD6-0D7B-4C4E-8229-DDC294F097DF"); //Provider prescriptions cannot be faxed.
                    }
                    else if ((rvm.Pharmacy.Phone1 == null || (rvm.Pharmacy.Phone1 != null && rvm.Pharmacy.Phone1.PhoneTypeUid != SystemGuid.PhoneType_Fax)) &&
                        (rvm.Pharmacy.Phone2 == null || (rvm.Pharmacy.Phone2 != null && rvm.Pharmacy.Phone2.PhoneTypeUid != SystemGuid.PhoneType_Fax)) &&
                        (rvm.Pharmacy.Phone3 == null || (rvm.Pharmacy.Phone3 != null && rvm.Pharmacy.Phone3.PhoneTypeUid != SystemGuid.PhoneType_Fax)))
                    {
                        // Reached when none of the three phone slots holds a fax-typed phone. An
                        // empty slot counts the same as a non-fax one, so one fax number in any
                        // slot is enough to pass.
                        rvm.eRxStatusUid = new Guid("CFE35EBA-6E7D-41DF-8FAD-7AEE3D8D5819");
                    }
                    else if (sd != null)
                    {
                        // When sd is null these drug checks are skipped, and the status stays as
                        // the earlier fax checks left it.
                        if (sd.IsUserDefinedDrug)
                        {
                            rvm.eRxStatusUid = SystemGuid.eRxUserDefinedDrugStatusUid; //"User defined drugs cannot be prescribed as Fax"
                        }
                        else if (string.IsNullOrEmpty(rvm.MedicationSIG.ScheduleEPCS))
                        {
                            rvm.eRxStatusUid = SystemGuid.eRxUnknownDrugClassStatusUid; //"Cannot prescribe because the drug class is unknown"
                        }
                        else if (rvm.MedicationSIG.IsControlledDrug && !PracticeSettings.GetPracticeSettings(rvm.Context, true).FaxControlledSubstances)
                        {
                            // Controlled drugs go by fax only when the practice setting allows it.
                            // The drug class check above runs first, so a controlled drug with an
                            // empty ScheduleEPCS reports unknown class instead.
                            rvm.eRxStatusUid = SystemGuid.eRxControlledDrugStatusUid; //"Controlled substances cannot be prescribed as Fax"
                        }
                    }
                    // Runs after the fax chain whichever branch ran, but changes only a status
                    // still at Pending Transmission. A missing cover sheet is therefore reported
                    // only when nothing else blocked the fax. The lookup uses the visit's service
                    // site.
                    if (rvm.eRxStatusUid == SystemGuid.eRxQueueForTransmissionStatusUid && GetDefaultCoverSheet(rvm, rvm.Visit.ServiceSiteUid) == null) //No fax cover sheet
                    {
                        rvm.eRxStatusUid = new Guid("F2D16555-CBB4-48CC-86DD-322E67E1100A");
                    }
                }
                else if (rvm.MedicationSIG.SIGDetailMedicationSIG.Count > 1)
                {
                    // More than one SIG detail blocks eRx, while the fax route above never looks
                    // at the count.
                    rvm.eRxStatusUid = new Guid("6830876C-7B9A-4B1D-BA5B-7D67B20C50A6"); //eRX cannot support multiple sigs
                }
                else if (ProviderDirectory.IsProviderDirectoryEnabled(rvm.Context) && string.IsNullOrEmpty(rvm.MedicationSIG.NDC) && !rvm.MedicationSIG.IsSupply)
                {
                    // NDC is required only when the provider directory feature is on, and supplies
                    // are exempt.
                    rvm.eRxStatusUid = new Guid("E673BA31-A5F9-4704-9D74-51A25A0D1C4C"); //NDC code is required
                }
                else if (!rvm.MedicationSIG.Provider.IsePrescribingEnabled)
                {
                    rvm.eRxStatusUid = new Guid("11BED2CA-5367-4567-9FCE-3F27F4D86B30");
                }
                else if (rvm.MedicationSIG.ProviderDirectoryUid == Guid.Empty)
                {
                    rvm.eRxStatusUid = new Guid("08348AC5-468F-418D-B3C7-E2D98B1B699A");
                }
                else if (rvm.Pharmacy.MasterPharmacy.IsFaxOnly && rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouse.InactivateFaxOnly)
                {
                    // A fax-only master pharmacy reaches this point only when its clearinghouse is
                    // not the fax clearinghouse. It is blocked here when that clearinghouse is set
                    // to inactivate fax-only pharmacies, with the same clearinghouse status id as
                    // above.
                    rvm.eRxStatusUid = new Guid("6B77E746-75B0-4CB1-910A-67CF053A92F8");
                }
                else if (rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouse.Inactive)
                {
                    // The inactive clearinghouse check comes after the provider checks, so a
                    // provider problem is reported first.
                    rvm.eRxStatusUid = new Guid("8F5F7B9D-8B66-4587-BBF2-22D6269DC0F9");
                }
                else if (sd != null)
                {
                    // Length limits are 105 for the name, 210 for the comment and 140 for the
                    // directions. The directions length is tested before their emptiness.
                    if (!rvm.MedicationSIG.IsDBNullValue("Name") && rvm.MedicationSIG.Name.Length > 105)
                    {
                        // The null check comes before Length, so a null Name counts as within the
                        // limit.
                        rvm.eRxStatusUid = new Guid("EE327851-1A57-4C3F-8542-2C078A10C0AB");
                    }
                    else if (sd.IsDBNullValue("Quantity") || !RelVisitMedication.isQuantityNumeric(sd.QuantityTrim, false))
                    {
                        // A missing Quantity and a non-numeric one get the same status.
                        rvm.eRxStatusUid = new Guid("9fd0eaa6-187c-4b72-99d2-c220e6d193fc"); //Quantity must be a valid number
                    }
                    else if (!sd.IsDBNullValue("Comment") && sd.Comment.Length > 210)
                    {
                        rvm.eRxStatusUid = new Guid("DCFA8528-0CD2-473E-BEBB-B9A364CECCD4");
                    }
                    else if (sd.DirectionEPrescribe.Length > 140)
                    {
                        // Example: directions of 141 characters stop here, while 140 pass on to
                        // the emptiness check.
                        rvm.eRxStatusUid = new Guid("EA98A21A-57DF-4914-A4D8-46CC39D7E0A3");
                    }
                    else if (string.IsNullOrEmpty(sd.DirectionEPrescribe))
                    {
                        rvm.eRxStatusUid = new Guid("BC33C27B-BC98-49B3-B1C2-B5583F22E522");
                    }
                    else if (sd.IsUserDefinedDrug)
                    {
                        // User-defined drugs are caught only after all length and quantity checks
                        // pass, so an over-long user-defined drug reports the length problem
                        // instead.
                        rvm.eRxStatusUid = SystemGuid.eRxUserDefinedDrugStatusUid; //"User defined drugs cannot be prescribed using E-prescribing"
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(rvm.MedicationSIG.ScheduleEPCS))
                        {
                            rvm.eRxStatusUid = SystemGuid.eRxUnknownDrugClassStatusUid; //"Cannot prescribe because the drug class is unknown"
                        }
                        else if (rvm.MedicationSIG.ScheduleEPCS == "2" && (!rvm.MedicationSIG.RefillQuantityNull.HasValue || rvm.MedicationSIG.RefillQuantity > 0))
                        {
                            // Schedule 2 blocks both a refill count above zero and a missing
                            // refill count. RefillQuantity 0 passes, while 1 or null is blocked.
                            rvm.eRxStatusUid = new Guid("774CD7B9-00A3-40D9-B0A9-F59AD6C89088"); //"Schedule 2 drugs must not have Refills"
                        }
                        else if (rvm.MedicationSIG.IsControlledDrug)
                        {
                            // Controlled drugs need an EPCS-enabled provider directory entry for
                            // the visit's service site and an EPCS pharmacy. Only then does a
                            // signature decide between blocked and queued.
                            ProviderDirectory pd = ProviderDirectory.GetProviderDirectory(rvm.MedicationSIG.Provider, rvm.Visit.ServiceSiteUid);
                            if (pd != null && pd.IsEPCSEnabled && rvm.Pharmacy.MasterPharmacy.IsEPCSPharmacy)
                            {
                                if (!rvm.HasSignature)
                                {
                                    rvm.eRxStatusUid = SystemGuid.eRxControlledDrugRequiresSignatureUid;
                                }
                                else
                                {
                                    rvm.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid;
                                }
                            }
                            else
                            {
                                // Reached when there is no directory entry for the site, the entry
                                // is not EPCS-enabled, or the pharmacy is not an EPCS pharmacy.
                                rvm.eRxStatusUid = SystemGuid.eRxControlledDrugStatusUid; //Controlled Drug cannot be prescribed using e-prescribe
                            }
                        }
                        else
                        {
                            rvm.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid; //"Pending Transmission"
                        }
                    }
                }
            }

            // Only Pending Transmission or Sent Successful counts as transmittable, and
            // administered medications never do.
            if (includeReadyToPrescribe)
            {
                // Example: a queued order with ReadyToPrescribe false returns false here but would
                // return true from the other branch.
                return rvm.ReadyToPrescribe && !rvm.MedicationSIG.IsAdministered && (rvm.eRxStatusUid == SystemGuid.eRxQueueForTransmissionStatusUid || rvm.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid);
            }
            else
            {
                return !rvm.MedicationSIG.IsAdministered && (rvm.eRxStatusUid == SystemGuid.eRxQueueForTransmissionStatusUid || rvm.eRxStatusUid == SystemGuid.eRxSentSuccessfulStatusUid);
            }
        }

        #endregion

        /// <summary>
        /// Forwards to the four-argument GenerateERxMessage with -1 and false as the last two
        /// arguments, so the xmlNode is filled for this one medication.
        /// </summary>
        public static void GenerateERxMessage(RelVisitMedication rvm, XmlNode xmlNode)
        {
            GenerateERxMessage(rvm, xmlNode, -1, false);
        }
    }
}
