/*
 * Copies master pharmacy records that match a clearinghouse and a set of filters into list
 * pharmacy records, creating only the records that are missing. Start builds one qualifier and
 * fetches the matching MasterPharmacy objects. For each one it looks up a ListPharmacy by
 * MasterPharmacyUid and creates and fills one when none is found. All of this runs in a single
 * object context, which is saved once at the end.
 */
using System;
using System.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;

namespace FrameworkBO.Util
{
    public class ImportPharmacy
    {
        public ImportPharmacy()
        {
           
        }

        /// <summary>
        /// Returns how many master pharmacies matched, not how many list records were created, so
        /// repeating a call with the same filters returns the same number but adds nothing.
        /// </summary>
        public int Start(DBContext dbContext, Guid pharmacyClearinghouseUid, string[] areaCodes, string[] cities, string[] zipCodes, string[] pharmacyIDs, int specialtyCodes)
        {
            using (Neo.Core.ObjectContext objectContext = dbContext.GetObjectContext("ImportPharmacy", true, null))
            {
                DynamicQualifier dt = new DynamicQualifier();
                FetchSpecification fs = new FetchSpecification(typeof(MasterPharmacy));

                // This condition is appended before the Or group opens, so it is not one of the
                // alternatives inside the group.
                dt.AppendCondition("PharmacyClearinghouseUid", pharmacyClearinghouseUid);
                // Each non-empty filter value below adds one alternative to this group. If every
                // array is null or empty and bit 1 of specialtyCodes is clear, the group gets no
                // conditions at all.
                dt.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                if (areaCodes != null && areaCodes.Count() > 0)
                {
                    foreach (string code in areaCodes)
                    {
                        if (!string.IsNullOrEmpty(code))
                        {
                            // One area code is tested against all three phone numbers, so each
                            // code adds three alternatives.
                            dt.AppendConditionLike("Phone1.PhoneNumber", code, false, true);
                            dt.AppendConditionLike("Phone2.PhoneNumber", code, false, true);
                            dt.AppendConditionLike("Phone3.PhoneNumber", code, false, true);
                        }
                    }
                }
                if (cities != null && cities.Count() > 0)
                {
                    foreach (string city in cities)
                    {
                        if (!string.IsNullOrEmpty(city))
                        {
                            dt.AppendCondition("Address.City", DynamicQualifier.ComparisonType.Like, city);
                        }
                    }
                }
                if (zipCodes != null && zipCodes.Count() > 0)
                {
                    foreach (string zip in zipCodes)
                    {
                        if (!string.IsNullOrEmpty(zip))
                        {
                            dt.AppendCondition("Address.Zip", DynamicQualifier.ComparisonType.Like, zip);
                        }
                    }
                }
                if (pharmacyIDs != null && pharmacyIDs.Count() > 0)
                {
                    foreach (string id in pharmacyIDs)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            // Pharmacy IDs must match exactly, while cities and zip codes use
                            // Like.
                            dt.AppendCondition("PharmacyID", DynamicQualifier.ComparisonType.Equals, id);
                        }
                    }
                }
                if (specialtyCodes != 0)
                {
                    // Only the lowest bit is read: a value of 3 adds the mail-order condition, and
                    // a value of 2 adds nothing.
                    if ((specialtyCodes & 1) != 0)
                    {
                        dt.AppendCondition("MailOrderEnabled", DynamicQualifier.ComparisonType.Equals, true);
                    }
                }
                dt.EndGroupCondition();

                fs.Qualifier = dt.Qualifer;

                IEntityObjectList<MasterPharmacy> pharmacies = objectContext.GetObjects<MasterPharmacy>(fs);
                ListPharmacyFactory factoryView = new ListPharmacyFactory(objectContext);

                foreach (MasterPharmacy pharmacy in pharmacies)
                {
                    // Existing list records are found and left unchanged, so fields edited on the
                    // master are never copied over again.
                    ListPharmacy exsitingPharmacy = factoryView.FindFirst("MasterPharmacyUid={0}", pharmacy.MasterPharmacyUid);

                    if (exsitingPharmacy == null)
                    {
                        exsitingPharmacy = factoryView.CreateObject();
                        exsitingPharmacy.MasterPharmacyUid = pharmacy.MasterPharmacyUid;
                        // Address and phones are copied into the new object's own sub-objects with
                        // CopyFrom rather than assigned.
                        exsitingPharmacy.Address.CopyFrom(pharmacy.Address);
                        exsitingPharmacy.Name = pharmacy.Name;
                        exsitingPharmacy.Notes = pharmacy.Notes;
                        exsitingPharmacy.Phone1.CopyFrom(pharmacy.Phone1);
                        exsitingPharmacy.Phone2.CopyFrom(pharmacy.Phone2);
                        exsitingPharmacy.Phone3.CopyFrom(pharmacy.Phone3);
                    }
                }

                // Changes exist only when at least one list record was created, so a run that
                // finds no new pharmacies does not save.
                if (objectContext.HasChanges)
                {
                    objectContext.SaveChanges(true, 30, null, default(Guid?));
                }

                return pharmacies.Count;
            }
        }
    }
}
