/*
 * Copies master pharmacy records that match an import filter into the list pharmacy table. Import
 * first checks the DTO, then builds one dynamic qualifier: the clearinghouse id condition comes
 * first, followed by a single Or group that holds conditions built from the area code, city, zip,
 * pharmacy id and mail order filters. Each matching master pharmacy that has no list pharmacy with
 * its MasterPharmacyUid yet gets a new list entry with copied name, notes, address and phones. All
 * changes are saved in one SaveChanges call at the end.
 */
using AppService.Core.Models.Pharmacy;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Pharmacy;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Linq;

namespace FrameworkBO.Server.Pharmacy
{
    public class PharmacyImportService : IPharmacyImportService
    {
        /// <summary>
        /// The return value is the number of master pharmacies matched, not the number created. For
        /// example, 5 matches with 3 already listed create 2 entries and still return 5.
        /// </summary>
        public CommandResult<int> Import(ObjectContext objectContext, Guid id, PharmacyImportDto importDto)
        {
            // Validation runs before any query work, so invalid parameters return a failed result
            // and touch no data.
            if (!importDto.AreParametersValid())
                return CommandResult.Failure<int>("Specified parameters are not valid");

            var dynamicQualifier = new DynamicQualifier();
            var fs = new FetchSpecification(typeof(MasterPharmacy));

            // The clearinghouse condition is added before the group opens, so it stands outside
            // the Or group.
            dynamicQualifier.AppendCondition("PharmacyClearinghouseUid", id); 
            // Every filter condition appended until EndGroupCondition goes into this Or group, so
            // a record matches when any one of them holds.
            dynamicQualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            // A null or empty list adds no conditions, and null or empty entries inside a list are
            // skipped one by one.
            if (importDto.AreaCodes != null && importDto.AreaCodes.Count() > 0)
            {
                foreach (string areaCode in importDto.AreaCodes)
                {
                  if (!String.IsNullOrEmpty(areaCode))
                  {
                     // Each area code is tried against all three phone numbers, case-insensitively
                     // and with a leading wildcard. Two area codes therefore add six Or
                     // conditions.
                     dynamicQualifier.AppendConditionLike("Phone1.PhoneNumber", areaCode, caseSensitive: false, leadingWildcard: true);
                     dynamicQualifier.AppendConditionLike("Phone2.PhoneNumber", areaCode, caseSensitive: false, leadingWildcard: true);
                     dynamicQualifier.AppendConditionLike("Phone3.PhoneNumber", areaCode, caseSensitive: false, leadingWildcard: true);
                  }
                }
            }

            if (importDto.Cities != null && importDto.Cities.Count() > 0)
            {
                foreach (string city in importDto.Cities)
                {
                    if (!String.IsNullOrEmpty(city))
                        dynamicQualifier.AppendCondition("Address.City", DynamicQualifier.ComparisonType.Equal, city);
                }
            }

            if (importDto.ZipCodes != null && importDto.ZipCodes.Count() > 0)
            {
                foreach (string zip in importDto.ZipCodes)
                {
                    if (!String.IsNullOrEmpty(zip))
                        dynamicQualifier.AppendCondition("Address.Zip", DynamicQualifier.ComparisonType.Equal, zip);
                }
            }

            if (importDto.PharmacyIds != null && importDto.PharmacyIds.Count() > 0)
            {
                // Pharmacy ids are compared with Like, unlike cities and zips, which must match
                // exactly.
                foreach (string id1 in importDto.PharmacyIds)
                {
                    if (!String.IsNullOrEmpty(id1))
                        dynamicQualifier.AppendCondition("PharmacyID", DynamicQualifier.ComparisonType.Like, id1);
                }
            }

            // A false MailOrderEnabled adds no condition, so it does not exclude mail order
            // pharmacies.
            if (importDto.MailOrderEnabled)
                dynamicQualifier.AppendCondition("MailOrderEnabled", DynamicQualifier.ComparisonType.Like, true);

            dynamicQualifier.EndGroupCondition();
            fs.Qualifier = dynamicQualifier.Qualifer;

            var pharmacyEntities = objectContext.GetObjects<MasterPharmacy>(fs);
            var listPharmacyFactory = new ListPharmacyFactory(objectContext);
            foreach (var pharmacyEntity in pharmacyEntities)
            {
              // This lookup keeps the import from making a second list entry for a master pharmacy
              // that already has one.
              if (listPharmacyFactory.FindFirst("MasterPharmacyUid={0}", pharmacyEntity.MasterPharmacyUid) == null)
              {
                var listPharmacyEntity = listPharmacyFactory.CreateObject();

                listPharmacyEntity.MasterPharmacyUid = pharmacyEntity.MasterPharmacyUid;
                // Address and the three phones are filled with CopyFrom into the new entity's own
                // objects, not by assigning the master pharmacy's objects.
                listPharmacyEntity.Address.CopyFrom(pharmacyEntity.Address);
                listPharmacyEntity.Name = pharmacyEntity.Name;
                listPharmacyEntity.Notes = pharmacyEntity.Notes;
                listPharmacyEntity.Phone1.CopyFrom(pharmacyEntity.Phone1);
                listPharmacyEntity.Phone2.CopyFrom(pharmacyEntity.Phone2);
                listPharmacyEntity.Phone3.CopyFrom(pharmacyEntity.Phone3);
              }
            }

            // SaveChanges runs only when the context has pending changes, so an import that
            // creates nothing saves nothing.
            if (objectContext.HasChanges)
                objectContext.SaveChanges(true);

            return pharmacyEntities.Count;
        }
    }
}
