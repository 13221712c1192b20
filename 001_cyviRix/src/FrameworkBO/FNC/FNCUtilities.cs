/*
 * Computes coding values for a visit. SetSummaryOfCarePresent first asks IsNewEMPatient, which
 * runs the dbo.IsNewEMPatient procedure, and flags transition of care for a new patient. Otherwise
 * it runs IsSummaryOfCarePresent for the patient and the visit date. SetDefaultPlaceTypeOfService
 * fills place and type of service on a coder result from the ANSI code of the visit's service site
 * type, falling back to the provider's default service site. It then adjusts the type by whether
 * the patient is new.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.EMCoder;

namespace FrameworkBO.FNC
{
    public class FncUtilities
    {
        /// <summary>
        /// TransitionOfCare is only ever set to true here; when neither check succeeds, the
        /// existing value stays. A visit without a VisitComplexityVisit is left untouched and no
        /// query runs.
        /// </summary>
        public static void SetSummaryOfCarePresent(Visit visit, ObjectContext objectContext, bool excludeFinancialCenterEm)
        {
            if (visit.VisitComplexityVisit == null)
            {
                return;
            }

            if (FncUtilities.IsNewEMPatient(visit, objectContext, excludeFinancialCenterEm))
            {
                visit.VisitComplexityVisit.TransitionOfCare = true;
                return;
            }

            // This query runs on the visit's own context, while the new-patient check used the
            // objectContext argument.
            Neo.Database.DbObjectContextCommand cmd = new Neo.Database.DbObjectContextCommand("IsSummaryOfCarePresent");
            cmd.AddParameter("@PersonUid", visit.PatientUid);
            cmd.AddParameter("@VisitDate", visit.VisitDate);

            object o = visit.Context.ExecuteScalar(cmd);
            // A null or DBNull result counts as not present. Any other result must be a boxed int,
            // or the cast throws.
            if (o != null && o != DBNull.Value && (int)o == 1)
            {
                visit.VisitComplexityVisit.TransitionOfCare = true;
            }
        }

        /// <summary>
        /// Returns true, meaning a new patient, when the procedure returns nothing, DBNull or 0;
        /// any other integer means the patient is not new.
        /// </summary>
        public static bool IsNewEMPatient(Visit visit, ObjectContext objectContext, bool excludeFinancialCenterEm)
        {
            Neo.Database.DbObjectContextCommand cmd = new Neo.Database.DbObjectContextCommand("dbo.IsNewEMPatient");
            cmd.AddParameter("@PatientUid", visit.PatientUid);
            cmd.AddParameter("@VisitUid", visit.VisitUid);
            cmd.AddParameter("@FinancialCenterUid", visit.FinancialCenterUid);
            cmd.AddParameter("@VisitDate", visit.VisitDate);
            cmd.AddParameter("@ExcludeFinancialCenter", excludeFinancialCenterEm);

            object o = objectContext.ExecuteScalar(cmd);

            if (o == null || o == DBNull.Value || (int)o == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only while result.PlaceOfService is 0; a result that already has a place is left
        /// unchanged. The Guid.Empty checks guard each step of the navigation before the related
        /// object is read.
        /// </summary>
        public static void SetDefaultPlaceTypeOfService(VisitComplexity visitComplexity, EMCoderVisitComplexityDto result, bool isNewEMPatient)
        {
            if (result.PlaceOfService == 0)
            {
                string ansiCode = string.Empty;

                if (visitComplexity.VisitUid != Guid.Empty &&
                    visitComplexity.Visit.ServiceSiteUid != Guid.Empty &&
                    visitComplexity.Visit.ServiceSite.ServiceSiteTypeUid != Guid.Empty &&
                    !visitComplexity.Visit.ServiceSite.ServiceSiteType.IsDBNullValue("ANSICode"))
                {
                    ansiCode = visitComplexity.Visit.ServiceSite.ServiceSiteType.ANSICode;
                }

                if (string.IsNullOrEmpty(ansiCode) &&
                    visitComplexity.VisitUid != Guid.Empty &&
                    visitComplexity.Visit.ProviderUid != Guid.Empty &&
                    visitComplexity.Visit.Provider.DefaultServiceSiteUid != Guid.Empty &&
                    visitComplexity.Visit.Provider.DefaultServiceSite.ServiceSiteTypeUid != Guid.Empty &&
                    !visitComplexity.Visit.Provider.DefaultServiceSite.ServiceSiteType.IsDBNullValue("ANSICode"))
                {
                    ansiCode = visitComplexity.Visit.Provider.DefaultServiceSite.ServiceSiteType.ANSICode;
                }

                if (!string.IsNullOrEmpty(ansiCode))
                {
                    // Pads the code with leading zeros to two characters, so "3" becomes "03"
                    // before the lookup.
                    while (ansiCode.Length < 2)
                    {
                        ansiCode = "0" + ansiCode;
                    }

                    ListEMServiceSiteFactory factory = new ListEMServiceSiteFactory(visitComplexity.Context);
                    // Only the first matching ListEMServiceSite row is used; with no match, the
                    // result stays unchanged.
                    IEntityObjectList<ListEMServiceSite> entityObjectList = factory.Find("ANSICode = {0}", ansiCode);

                    if (entityObjectList != null && entityObjectList.Count > 0)
                    {
                        result.PlaceOfService = (int)entityObjectList[0].PlaceOfService;
                        result.TypeOfService = (int)entityObjectList[0].TypeOfService;
                        result.PlaceOfServiceDetail = (int)entityObjectList[0].PlaceOfServiceDetail;

                        // For places 1, 2, 6, 7 and 9, the type of service copied from the table
                        // is replaced by one of a pair chosen by isNewEMPatient. For example,
                        // place 2 gives 28 for a new patient and 29 otherwise. Other places keep
                        // the table value.
                        if (result.PlaceOfService == 1)
                        {
                            if (isNewEMPatient)
                            {
                                result.TypeOfService = 1;
                            }
                            else
                            {
                                result.TypeOfService = 2;
                            }
                        }
                        else if (result.PlaceOfService == 2)
                        {
                            if (isNewEMPatient)
                            {
                                result.TypeOfService = 28;
                            }
                            else
                            {
                                result.TypeOfService = 29;
                            }
                        }
                        else if (result.PlaceOfService == 6)
                        {
                            if (isNewEMPatient)
                            {
                                result.TypeOfService = 4;
                            }
                            else
                            {
                                result.TypeOfService = 5;
                            }
                        }
                        else if (result.PlaceOfService == 7)
                        {
                            if (isNewEMPatient)
                            {
                                result.TypeOfService = 19;
                            }
                            else
                            {
                                result.TypeOfService = 20;
                            }
                        }
                        else if (result.PlaceOfService == 9)
                        {
                            if (isNewEMPatient)
                            {
                                result.TypeOfService = 24;
                            }
                            else
                            {
                                result.TypeOfService = 25;
                            }
                        }
                    }
                }
            }
        }
    }
}
