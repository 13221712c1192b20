/*
 * Builds readable medication instruction (SIG) text from a MedicationSIG and its SIGDetail rows,
 * for patient medication lists and visit prescriptions. GetDrugDescriptionFromPatientMed picks a
 * single description through a chain of fallbacks. The public GetMedicationInstruction overloads
 * sort the details, render each one through GetOneLineInstruction, and then add a total quantity,
 * a date range, the unit of measure, the Administered and DAW/BMN flags, and optional truncation.
 * GetPrescriptionSigText uses a lighter private builder that shows only the name and direction per
 * line, then adds authorization, sample, DAW and BMN. GetTotalQuantity is shared by both builders
 * and decides whether one summed total line replaces the per-line quantities.
 */
using System;
using System.Text;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.FNC
{
    public class DrugCommonUtility : Interfaces.IDrugCommonUtility
    {
        #region RelPatientMedication String Handling

        /// <summary>
        /// Returns an empty string when MedicationSIG is null. Otherwise it tries the first
        /// detail's description, then FullTextSIG, then Name, then DrugName, and stops at the first
        /// one that is not empty.
        /// </summary>
        public string GetDrugDescriptionFromPatientMed(RelPatientMedication relPatientMedication, bool includeFrequency)
        {
            string description = string.Empty;
            if (relPatientMedication.MedicationSIG != null)
            {
                SIGDetail sigDetail = relPatientMedication.MedicationSIG.FirstSIGDetail;
                if (sigDetail != null)
                {
                    // includeFrequency is passed straight through, so it controls only this first
                    // source and none of the later fallbacks.
                    description = FrameworkBO.Util.RxFDB.DrugHistoryListSortCompare.DrugDescription(sigDetail, includeFrequency);
                }
                // Each fallback checks the column for a database null by name before reading the
                // property, and runs only while no earlier source has produced text.
                if (string.IsNullOrEmpty(description) && relPatientMedication.MedicationSIG.IsDBNullValue("FullTextSIG") == false)
                {
                    description = relPatientMedication.MedicationSIG.FullTextSIG;
                }
                if (string.IsNullOrEmpty(description) && relPatientMedication.MedicationSIG.IsDBNullValue("Name") == false)
                {
                    description = relPatientMedication.MedicationSIG.Name;
                }
                if (string.IsNullOrEmpty(description) && relPatientMedication.MedicationSIG.IsDBNullValue("DrugName") == false)
                {
                    description = relPatientMedication.MedicationSIG.DrugName;
                }
                if (string.IsNullOrEmpty(description))
                {
                    // The new Guid makes the error text differ on every call, so two medications
                    // that lack data do not produce equal descriptions.
                    description = "ERROR - missing medication data " + System.Guid.NewGuid().ToString();
                }
            }
            return description;
        }

        public string GetMedicationInstruction(MedicationSIG medicationSIG, int maxLength)
        {
            // Shortcut with no notes, defaultSig false and full detail.
            return GetMedicationInstruction(medicationSIG, string.Empty, false, maxLength, false);
        }

        public string GetMedicationInstruction(MedicationSIG medicationSIG, int maxLength, bool reducedDetail)
        {
            return GetMedicationInstruction(medicationSIG, string.Empty, false, maxLength, reducedDetail);
        }


        /// <summary>
        /// Main builder. Each detail becomes one line via GetOneLineInstruction, and the suffixes
        /// for the whole SIG follow the last line. maxLength below 2 turns truncation off.
        /// </summary>
        public string GetMedicationInstruction(MedicationSIG medicationSIG, string notes, bool defaultSig, int maxLength, bool reducedDetail)
        {
            StringBuilder strb = new StringBuilder();
            string startDate = string.Empty;
            string endDate = string.Empty;

            // Sorting ascending by DisplayOrder fixes the order the lines print in, and therefore
            // which detail supplies the start date and which supplies the end date.
            IEntityObjectList<SIGDetail> sigDetailList = medicationSIG.AllSIGDetailGetSortedList("DisplayOrder", SortDirection.Ascending);
            // With no details, only FullTextSIG (when it is not null) is used. No dates, UOM or
            // Administered suffix is added, although DAW/BMN can still be appended below.
            if (sigDetailList.Count == 0)
            {
                if (medicationSIG.IsDBNullValue("FullTextSIG") == false)
                {
                    strb.Append(medicationSIG.FullTextSIG);
                }
            }
            else
            {
                bool doCalcTotalQuantity = true;
                int totalQuantity = 0;
                // With one detail the flag stays true, so that line shows its own Qty. With
                // several details, a complete sum sets the flag false. For example, "30" and "60"
                // give lines without Qty plus "Total Quantity: 90". If one quantity is "1 box",
                // every line keeps its own Qty and no total line appears.
                if (sigDetailList.Count > 1)
                {
                    doCalcTotalQuantity = !GetTotalQuantity(sigDetailList, out totalQuantity);
                }

                foreach (SIGDetail sigDetail in sigDetailList)
                {
                    string instruction =  GetOneLineInstruction(notes, sigDetail, defaultSig, doCalcTotalQuantity, reducedDetail); 
                    // The start date comes from the first detail that has one. The end date is
                    // overwritten on every pass, so it ends up as the last detail's stop date, or
                    // empty if the last detail has none.
                    if (string.IsNullOrEmpty(startDate) && !sigDetail.IsDBNullValue("ItemStartDate"))
                        startDate = sigDetail.ItemStartDate.ToShortDateString();

                    if (!sigDetail.IsDBNullValue("ItemStopDate"))
                        endDate = sigDetail.ItemStopDate.ToShortDateString();
                    else
                        endDate = string.Empty;

                    // The "\n\r" separator goes between lines only, never before the first.
                    if (strb.Length > 0)
                        strb.Append("\n\r");
                    strb.Append(instruction);
                }

                if (sigDetailList.Count > 1 && doCalcTotalQuantity == false)
                {
                    strb.Append("\n\rTotal Quantity: " + totalQuantity.ToString());
                }

                // The date bracket appears only on non-default SIGs. Full detail gives " [start -
                // end]", with "?" standing in for a missing side. reducedDetail gives just "
                // [start]".
                if (defaultSig == false)
                {
                    if (!string.IsNullOrEmpty(startDate) || !string.IsNullOrEmpty(endDate))
                    {
                        strb.Append(" [");
                        if (!string.IsNullOrEmpty(startDate))
                            strb.Append(startDate);
                        else
                            strb.Append("?");
                        if (reducedDetail == false)
                        {
                            strb.Append(" - ");
                            if (!string.IsNullOrEmpty(endDate))
                                strb.Append(endDate);
                            else
                                strb.Append("?");
                        }
                        strb.Append("]");
                    }
                }

                // The UOM is added once for the whole SIG, not once per line, whenever a unit uid
                // is set.
                if (medicationSIG.SIGQuantityUnitOfMeasureUid != System.Guid.Empty)
                {
                    strb.Append("; UOM: " + medicationSIG.SIGQuantityUnitOfMeasure.PrescriptionText);
                }

                if (medicationSIG.IsAdministered == true)
                {
                    strb.Append("; Administered");
                }

            }

            // Truncation happens only when the text has already reached maxLength. It keeps
            // maxLength - 3 characters plus "...", so a limit of 20 on 25 characters gives 17
            // characters plus "...". DAW and BMN are appended only on the untruncated path, and
            // they can push the result past maxLength.
            if (maxLength < 2 || strb.Length < maxLength)
            {
                if (medicationSIG.DispenseAsWritten)
                    strb.Append("; DAW");

                if (medicationSIG.BrandMedicallyNecessary)
                    strb.Append("; BMN");
                return strb.ToString();
            }
            else
            {
                return strb.ToString().Substring(0, maxLength - 3) + "...";
            }

        }

        /// <summary>
        /// Adds up every Quantity that parses as an int and skips database nulls. It returns true
        /// with the full sum when nothing failed, so an empty list returns true with 0. At the
        /// first unparseable value it stops and returns false, leaving a partial sum in quantity
        /// that the callers do not print.
        /// </summary>
        public bool GetTotalQuantity(IEntityObjectList<SIGDetail> list, out int quantity)
        {
            bool continueToSum = true;
            quantity = 0;
            foreach (SIGDetail sigDetail in list)
            {
                if (sigDetail.IsDBNullValue("Quantity") == false)
                {
                    int itemQuantity = 0;
                    if (int.TryParse(sigDetail.Quantity, out itemQuantity) == true)
                    {
                        quantity += itemQuantity;
                    }
                    else
                    {
                        continueToSum = false;
                        break;
                    }
                }
            }
            return continueToSum;
        }


        private string GetOneLineInstruction(string vmNotes, SIGDetail sigDetail, bool defaultSig, bool includeQuantity, bool reducedDetail)
        {
            // showUOM is false here because the public builder adds the UOM once for the whole
            // SIG.
            return GetOneLineInstruction(vmNotes, sigDetail, defaultSig, includeQuantity, reducedDetail, false);
        }

        /// <summary>
        /// Every line starts with the SIG name. A non-empty Direction replaces the dosage, route,
        /// frequency and PRN segments entirely. Duration, refills, quantity, diagnoses, comment and
        /// notes are still considered after that.
        /// </summary>
        private string GetOneLineInstruction(string vmNotes, SIGDetail sigDetail, bool defaultSig, bool includeQuantity, bool reducedDetail, bool showUOM)
        {
            string dosage = string.Empty;

            StringBuilder strb = new StringBuilder();
            StringBuilder strbSigDesc = new StringBuilder();

            strb.Append(sigDetail.MedicationSIG.Name);
            if (string.IsNullOrEmpty(sigDetail.Direction) == false)
            {
                strb.Append("; " + sigDetail.Direction);
            }
            else
            {
                // If both dosage parts are empty, the joined value is a single space, which trims
                // to empty and is skipped.
                dosage = sigDetail.DosageQuantity + " " + sigDetail.DosageUnit;
                if (dosage.Trim() != String.Empty)
                {
                    strb.Append("; " + dosage);
                }

                if (reducedDetail == false)
                {
                    // The route is left out in reduced detail.
                    if (string.IsNullOrEmpty(sigDetail.MedicationSIG?.Route?.Trim()) == false)
                    {
                        strb.Append("; " + sigDetail.MedicationSIG.Route);
                    }
                }

                if (string.IsNullOrEmpty(sigDetail.Frequency?.Trim()) == false)
                {
                    strb.Append("; " + sigDetail.Frequency);
                }

                if (sigDetail.MedicationSIG.IsPRN == true)
                {
                    strb.Append("; PRN");
                    // The PRN reason is shown only when a reason uid is set and that reason has a
                    // non-empty name.
                    if (sigDetail.MedicationSIG.MedicationPRNReasonUid != System.Guid.Empty)
                    {
                        if (string.IsNullOrEmpty(sigDetail.MedicationSIG.MedicationPRNReason.Name) == false)
                        {
                            strb.Append(" " + sigDetail.MedicationSIG.MedicationPRNReason.Name);
                        }
                    }
                }
            }

            if (!sigDetail.IsDBNullValue("Duration"))
            {
                // A duration of 1 prints "1 day", larger values print "N days", and 0 or negative
                // values print nothing.
                if (sigDetail.Duration == 1)
                {
                    strb.Append("; " + sigDetail.Duration.ToString() + " day");
                }
                else if (sigDetail.Duration > 0)
                {
                    strb.Append("; " + sigDetail.Duration.ToString() + " days");
                }
            }

            // The refill count belongs to the SIG, not the detail, so it repeats on every line of
            // a multi-detail SIG.
            if (sigDetail.MedicationSIG.IsDBNullValue("RefillQuantity") == false)
            {
                if (sigDetail.MedicationSIG.RefillQuantity > 0)
                {
                    strb.Append("; Refills: " + sigDetail.MedicationSIG.RefillQuantity.ToString());
                }
            }

            // includeQuantity is the caller's doCalcTotalQuantity flag, so per-line Qty is
            // suppressed whenever a total line is printed.
            if (includeQuantity == true)
            {
                if (sigDetail.IsDBNullValue("Quantity") == false && string.IsNullOrEmpty(sigDetail.Quantity) == false)
                {
                    strb.Append("; Qty: " + sigDetail.Quantity);
                }
            }

            if (reducedDetail == false)
            {
                if (defaultSig == false)
                {
                    MedicationSIG medSIG = sigDetail.MedicationSIG;
                    if (medSIG.RelMedicationDiagnosisMedicationSIG != null && medSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
                    {
                        // The diagnosis names are read inside an ObjectContextUnloadType scope for
                        // ListDiagnosis on the detail's context, and that scope is disposed when
                        // the loop ends.
                        using (new ObjectContextUnloadType(sigDetail.Context, typeof(ListDiagnosis)))
                        {
                            // Diagnoses follow a comma rather than a semicolon and are joined with
                            // " and ", for example ", associated to A and B".
                            strb.Append(", associated to ");

                            for (int i = 0; i < medSIG.RelMedicationDiagnosisMedicationSIG.Count; i++)
                            {
                                if (i > 0)
                                    strb.Append(" and ");

                                strb.Append(medSIG.RelMedicationDiagnosisMedicationSIG[i].Diagnosis.FullDescription.Trim());
                            }
                        }
                    }
                }

                if (sigDetail.SIGComment != null && sigDetail.SIGComment.Length > 0)
                {
                    strb.Append("; " + sigDetail.SIGComment);
                }
            }

            if (showUOM == true)
            {
                if (sigDetail.MedicationSIG.SIGQuantityUnitOfMeasureUid != System.Guid.Empty)
                {
                    strb.Append("; UOM: ");
                    strb.Append(sigDetail.MedicationSIG.SIGQuantityUnitOfMeasure.PrescriptionText);
                }
            }

            // The notes are passed to every detail line, so a multi-detail SIG repeats them on
            // each line, each time after "\r\n".
            if (defaultSig == false)
            {
                if (!string.IsNullOrEmpty(vmNotes))
                {
                    strb.Append("\r\n" + vmNotes);
                }
            }

            return strb.ToString();
        }


        #endregion RelPatientMedication String Handling


        #region RelVisitMedication Sig

        /// <summary>
        /// A private-visit prefix comes first. The call below binds to the private (MedicationSIG,
        /// bool) builder, because the public overloads take an int there. This path never
        /// truncates.
        /// </summary>
        public string GetPrescriptionSigText(RelVisitMedication source, bool reducedDetail = false)
        {
            StringBuilder sbSigText = new StringBuilder();
            if (source.Visit != null && source.Visit.VisitTypeUid == SystemGuid.VisitType_Private)
            {
                sbSigText.Append("(Information from Private Visit.)  ");
            }
            sbSigText.Append(GetMedicationInstruction(source.MedicationSIG, reducedDetail));

            // The authorization is added only when AuthorCode is not blank after trimming.
            if (!StringLib.IsTrimmedStringEmpty(source.MedicationSIG.AuthorCode))
            {
                sbSigText.Append("; Authorization: ");
                sbSigText.Append(source.MedicationSIG.AuthorCode);
            }

            if (source.MedicationSIG.IsSampleGiven == true)
            {
                sbSigText.Append("; Sample was given");
            }

            // DAW and BMN are added here because the private builder does not add them.
            if (source.MedicationSIG.DispenseAsWritten)
                sbSigText.Append("; DAW");

            if (source.MedicationSIG.BrandMedicallyNecessary)
                sbSigText.Append("; BMN");

            return sbSigText.ToString();
        }

        /// <summary>
        /// A lighter form of the public builder. Each line is always "Name; Direction", even when
        /// Direction is empty. It does not call GetOneLineInstruction, so route, frequency, PRN,
        /// diagnoses, comments and notes never appear.
        /// </summary>
        private string GetMedicationInstruction(MedicationSIG medicationSIG, bool reducedDetail)
        {
            StringBuilder strb = new StringBuilder();
            string startDate = string.Empty;
            string endDate = string.Empty;

            IEntityObjectList<SIGDetail> sigDetailList = medicationSIG.AllSIGDetailGetSortedList("DisplayOrder", SortDirection.Ascending);
            if (sigDetailList.Count == 0)
            {
                if (medicationSIG.IsDBNullValue("FullTextSIG") == false)
                {
                    strb.Append(medicationSIG.FullTextSIG);
                }
            }
            else
            {
                bool doCalcTotalQuantity = true;
                int totalQuantity = 0;
                if (sigDetailList.Count > 1)
                {
                    // The flag is computed the same way as in the public builder, but it only
                    // decides whether the total line is printed.
                    doCalcTotalQuantity = !this.GetTotalQuantity(sigDetailList, out totalQuantity);
                }

                foreach (SIGDetail sigDetail in sigDetailList)
                {
                    string instruction = sigDetail.MedicationSIG.Name + "; " + sigDetail.Direction;
                    if (string.IsNullOrEmpty(startDate) && !sigDetail.IsDBNullValue("ItemStartDate"))
                        startDate = sigDetail.ItemStartDate.ToShortDateString();

                    if (!sigDetail.IsDBNullValue("ItemStopDate"))
                        endDate = sigDetail.ItemStopDate.ToShortDateString();
                    else
                        endDate = string.Empty;

                    if (strb.Length > 0)
                        strb.Append("\n\r");
                    strb.Append(instruction);

                    if (!sigDetail.IsDBNullValue("Duration"))
                    {
                        if (sigDetail.Duration == 1)
                        {
                            strb.Append("; " + sigDetail.Duration.ToString() + " day");
                        }
                        else if (sigDetail.Duration > 0)
                        {
                            strb.Append("; " + sigDetail.Duration.ToString() + " days");
                        }
                    }

                    if (sigDetail.MedicationSIG.IsDBNullValue("RefillQuantity") == false)
                    {
                        if (sigDetail.MedicationSIG.RefillQuantity > 0)
                        {
                            strb.Append("; Refills: " + sigDetail.MedicationSIG.RefillQuantity.ToString());
                        }
                    }

                    // Unlike the public builder, Qty is printed whenever it is present, even when
                    // a Total Quantity line follows.
                    if (sigDetail.IsDBNullValue("Quantity") == false && string.IsNullOrEmpty(sigDetail.Quantity) == false)
                    {
                        strb.Append("; Qty: " + sigDetail.Quantity);
                    }
                }

                if (sigDetailList.Count > 1 && doCalcTotalQuantity == false)
                {
                    strb.Append("\n\rTotal Quantity: " + totalQuantity.ToString());
                }

                // There is no defaultSig check here, so the date bracket appears whenever either
                // date exists.
                if (!string.IsNullOrEmpty(startDate) || !string.IsNullOrEmpty(endDate))
                {
                    strb.Append(" [");
                    if (!string.IsNullOrEmpty(startDate))
                        strb.Append(startDate);
                    else
                        strb.Append("?");
                    if (reducedDetail == false)
                    {
                        strb.Append(" - ");
                        if (!string.IsNullOrEmpty(endDate))
                            strb.Append(endDate);
                        else
                            strb.Append("?");
                    }
                    strb.Append("]");
                }

                // The UOM and Administered suffixes match the public builder and are added only
                // when at least one detail exists.
                if (medicationSIG.SIGQuantityUnitOfMeasureUid != System.Guid.Empty)
                {
                    strb.Append("; UOM: " + medicationSIG.SIGQuantityUnitOfMeasure.PrescriptionText);
                }

                if (medicationSIG.IsAdministered == true)
                {
                    strb.Append("; Administered");
                }

            }



            return strb.ToString();

        }

        #endregion RelVisitMedication Sig

    }
}
