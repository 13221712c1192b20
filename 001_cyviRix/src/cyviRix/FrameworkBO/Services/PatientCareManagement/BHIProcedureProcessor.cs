/*
 * Turns the minutes logged for a patient's behavioral health care in a billing month into
 * procedure codes and writes them onto a financial note as its procedure list.
 * ProcessBHIProcedures first confirms that every code it may bill exists and is active. It then
 * scans the patient's superbills from six months before the bill month to learn whether BHI was
 * billed before and whether it was already billed in that month. Next it picks codes and units
 * from minute ranges, on either the general path or the COCM path (first versus subsequent
 * delivery), and passes them to AddProceduresToFinancialNote. Each failure sets errorMessage to
 * one of the constant messages and returns false.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    public class BHIProcedureProcessor
    {
        /// <summary>
        /// The caller sees this text followed by the comma-joined missing codes, e.g. "...inactive:
        /// 99493,99494".
        /// </summary>
        private const string UndefinedCodesError = "The following Behavioral Health Management procedure code(s) are either undefined or inactive: ";
        private const string InsufficientTimeError = "No procedure codes were generated based on the time spent.";
        private const string AlreadyBilledBhiThisMonthError = "Patient has already been billed for BHI this month.";
        private const string AddProceduresToFinancialNoteError = "Error adding procedures to superbill.";
        public bool ProcessBHIProcedures(ObjectContext objectContext,
                                         CCMCPOFinancialNote financialNote,
                                         Patient patient,
                                         DateTime billMonth,
                                         global::cyviRix.Prm.BusinessObject.PatientCareManagement effectivePatientCareManagement,
                                         int minutes,
                                         int providerMinutes,
                                         bool isCOCM,
                                         bool isGeneral,
                                         out string errorMessage)
        {
            errorMessage = "";

            // Store procedures to be added and their requested units
            List<(ListProcedure procedure, int units)> proceduresToAdd = new List<(ListProcedure, int)>();

            // This runs before any range branch, so the GetProcedure calls below do not hand a
            // null procedure to the note for a selected code.
            if (!BHICodesAreInSystem(objectContext, out var missingProcedures))
            {
                errorMessage = UndefinedCodesError + String.Join(",", missingProcedures);
                return false; // There are BHI codes that are not defined in the system, return an error and do not continue.
            }
                        
            // Both flags come from one scan of the look-back window, done once per call.
            var patientBillingStatus = CheckPatientBhiBillingStatus(objectContext, patient, billMonth);
            bool previousBhiBilling = patientBillingStatus.previousBhiBilling;
            bool bilingMonthBhiBilling = patientBillingStatus.currentMonthBhiBilling;
            // A BHI superbill already inside the bill month stops processing, and nothing is
            // written to the note.
            if (bilingMonthBhiBilling)
            {
                errorMessage = AlreadyBilledBhiThisMonthError;
                return false; // Patient has already been billed already for BHI during the requested month, return an error and do not continue.
            }

            bool providerIsNotCareCoordinator = effectivePatientCareManagement.ProviderUid != effectivePatientCareManagement.CareCoordinatorUid;
            // The general code 99484 is used only when the plan's provider differs from its care
            // coordinator. If they are equal, or isGeneral is false, the COCM branch is tried
            // instead. Example: 25 minutes gives 99484 x1, while 19 minutes gives the
            // insufficient-time error.
            if (isGeneral & providerIsNotCareCoordinator)
            {
                if (minutes >= 20)
                {
                    proceduresToAdd.Add((GetProcedure(objectContext, "99484"), 1));
                }
                else
                {
                    errorMessage = InsufficientTimeError;
                    return false; // Patient is on a non-COCM plan, but minutes do not sufficiently fall in BHI category, return an error
                }
            }
            else if(isCOCM)
            {
                // Below 16 minutes no COCM code applies, so the lower bounds in the ranges that
                // follow are always met.
                if(minutes < 16)
                {
                    errorMessage = InsufficientTimeError;
                    return false; // Patient does not have enough minutes for BHI
                }

                // A first delivery means no BHI superbill was found anywhere in the look-back
                // window. A current-month one has already returned above.
                bool firstServiceDelivery = !previousBhiBilling;
                bool subsequentServiceDelivery = !firstServiceDelivery;
                // First-delivery ranges: 16–35 gives G2214, 36–85 gives 99492, and each further
                // 30-minute band adds one 99494 unit, up to 4 at 176 and above. Example: 120
                // minutes gives 99492 x1 plus 99494 x2.
                if (firstServiceDelivery)
                {
                    if (minutes >= 16 && minutes <= 35)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "G2214"), 1));
                    }
                    else if (minutes >= 36 && minutes <= 85)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99492"), 1));
                    }
                    else if (minutes >= 86 && minutes <= 115)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99492"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 1));
                    }
                    else if (minutes >= 116 && minutes <= 145)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99492"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 2));
                    }
                    else if (minutes >= 146 && minutes <= 175)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99492"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 3));
                    }
                    else if (minutes >= 176)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99492"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 4));
                    }
                }
                else if (subsequentServiceDelivery)
                {
                    // Subsequent ranges sit lower: 16–30 gives G2214, 31–75 gives 99493, and 99494
                    // units start at 76, 106, 136 and 166. Example: 100 minutes gives 99493 x1
                    // plus 99494 x1.
                    if(minutes >= 16 && minutes <= 30)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "G2214"), 1));
                    }
                    else if (minutes >= 31 && minutes <= 75)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99493"), 1));
                    }
                    else if (minutes >= 76 && minutes <= 105)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99493"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 1));
                    }
                    else if (minutes >= 106 && minutes <= 135)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99493"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 2));
                    }
                    else if (minutes >= 136 && minutes <= 165)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99493"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 3));
                    }
                    else if (minutes >= 166)
                    {
                        proceduresToAdd.Add((GetProcedure(objectContext, "99493"), 1));
                        proceduresToAdd.Add((GetProcedure(objectContext, "99494"), 4));
                    }
                }
            }

            // If no branch added anything (for example isGeneral and isCOCM both false), the empty
            // list still goes through. The note's procedure list is replaced with an empty one and
            // the call returns true.
            if (!AddProceduresToFinancialNote(objectContext, financialNote, proceduresToAdd, billMonth))
            {
                errorMessage = AddProceduresToFinancialNoteError;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The codes required to exist, and also the codes that mark a superbill as earlier BHI
        /// billing. Adding a code here affects both checks.
        /// </summary>
        private List<string> BHICodes = new List<string> { "G2214", "99492", "99493", "99494", "99484"};

        /// <summary>
        /// Every missing code is collected rather than stopping at the first, so the error lists
        /// all of them.
        /// </summary>
        private bool BHICodesAreInSystem(ObjectContext objectContext, out List<string> missingProcedures)
        {
            missingProcedures = new List<string>();
            foreach (string BHICode in BHICodes)
            {
                ListProcedure procedure = GetProcedure(objectContext, BHICode);
                if (procedure == null)
                {
                    missingProcedures.Add(BHICode);
                }
            }

            if (missingProcedures.Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only for a null note. Otherwise it replaces ProcedureList outright instead
        /// of merging with existing entries.
        /// </summary>
        private bool AddProceduresToFinancialNote(ObjectContext objectContext, CCMCPOFinancialNote financialNote, List<(ListProcedure procedure, int units)> proceduresToAdd, DateTime billMonth)
        {
            if (financialNote == null)
            {
                return false;
            }
            // Keys run 0, 1, 2… in list order, so the sorted dictionary keeps the chosen order,
            // with the base code before the 99494 add-on.
            SortedDictionary<int, IFinancialNoteProcedure> procedureDictionary = new SortedDictionary<int, IFinancialNoteProcedure>();
            int i = 0;
            for (int j = 0; j < proceduresToAdd.Count; j++)
            {
                CCMCPOFinancialNoteProcedure procedure = new CCMCPOFinancialNoteProcedure(financialNote, proceduresToAdd[j].procedure, financialNote.DiagnosisList.Count, 0, proceduresToAdd[j].units);
                // Every procedure gets the same charge date, derived from billMonth.
                procedure.ChargeDate = CCMCPOFinancialNoteUtility.CalculateServiceDate(billMonth);
                procedureDictionary.Add(i++, procedure);
            }

            financialNote.ProcedureList = procedureDictionary;
            return true;
        }

        /// <summary>
        /// Returns whether any BHI superbill exists in the look-back window, and whether one lies
        /// entirely within the bill month.
        /// </summary>
        private (bool previousBhiBilling, bool currentMonthBhiBilling) CheckPatientBhiBillingStatus(ObjectContext objectContext, Patient patient, DateTime billMonth)
        {
            DateTime firstDateOfBillingMonth = new DateTime(billMonth.Year, billMonth.Month, 1);   // e.g. if you request 11-01-2023, you're asking for claims during the calendar month of November (from 11-01-2023-12-01-2023)
            // This is an exclusive upper bound: the first day of the next month. For December it
            // rolls to January 1 of the following year.
            DateTime lastDateOfBillingMonth = new DateTime(billMonth.Month < 12 ? billMonth.Year : billMonth.Year + 1, (billMonth.Month < 12) ? billMonth.Month + 1 : 1, 1);    // e.g. if you request 11-29-2023, the bill should only apply to 11-01-2023
            // The look-back starts six months before the first day of the bill month.
            DateTime oneYearPrior = firstDateOfBillingMonth.AddMonths(-6);    // go back six months from our billing

            bool currentMonthBhiBilling = false;
            bool previousBhiBilling = false;

            var superbillSpec = new SuperbillFactory(objectContext);
            // Only ServiceDateStart is filtered, so superbills that start after the bill month
            // also fall in the window and count as previous billing.
            var superbills = superbillSpec.Find("PatientUid = {0} and ServiceDateStart >= {1}", patient.PersonUid, oneYearPrior);

            foreach(var superbill in superbills)
            {
                if(SuperbillContainsBHICode(superbill))
                {
                    previousBhiBilling = true;
                    // A superbill counts for the bill month only when both its start and its end
                    // fall in [first of month, first of next month).
                    if (superbill.ServiceDateStart >= firstDateOfBillingMonth && superbill.ServiceDateEnd < lastDateOfBillingMonth)
                    {
                        currentMonthBhiBilling = true;
                    }
                }
            }

            return (previousBhiBilling, currentMonthBhiBilling);
        }

        /// <summary>
        /// Returns true at the first procedure whose code equals one of BHICodes exactly, using
        /// case-sensitive string Equals.
        /// </summary>
        private bool SuperbillContainsBHICode(Superbill superbill)
        {
            foreach(SuperbillProcedure superbillProcedure in superbill.SuperbillProcedureSuperbill)
            {
                foreach(string BHICode in BHICodes)
                {
                    if (superbillProcedure.Procedure.Code.Equals(BHICode))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only active procedures match. A null result is what BHICodesAreInSystem treats as
        /// missing.
        /// </summary>
        private ListProcedure GetProcedure(ObjectContext objectContext, string code)
        {
            var listProcedureSpec = new ListProcedureFactory(
                                                objectContext).FindFirst(
                                                        "Code = {0} and Inactive = 0", code);
            return listProcedureSpec;
        }
    }
}
