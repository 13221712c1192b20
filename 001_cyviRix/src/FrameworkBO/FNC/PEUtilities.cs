/*
 * Fetches the ViewFindPEDescription rows that are defaults for one template. Rows are filtered by
 * age group, gender, optional parent system and system, and by clinic center and provider
 * overrides evaluated through database functions. The fetched list is wrapped in an
 * EntityObjectSerializer, and the context that loaded it is handed to DisposeAfterSerialize
 * instead of being disposed here.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;

namespace FrameworkBO.FNC
{
    public class PEUtilities
    {
        protected ObjectContext objectContext;

        public PEUtilities()
        {
        }

        public EntityObjectSerializer GetPEDefaults(DBContext dbContext, Guid genderUid, Guid ageGroupUid, Guid clinicCenterUid, Guid providerUid, Guid peTemplateUid, Guid peParentSystemUid, Guid peSystemUid)
        {
            // A new context is opened on each call. It is disposed here only when an exception
            // occurs; otherwise it goes with the returned serializer.
            ObjectContext objectContext = dbContext.GetObjectContext("GetPEDefaults", true, (ICompositionRoot)null);

            try
            {
                objectContext.ExtendedProperties.Add("ClinicCenterUid", clinicCenterUid);
                objectContext.ExtendedProperties.Add("ProviderUid", providerUid);

                DynamicQualifier dynamicQualifier = new DynamicQualifier();
                // A given age group matches rows for that group or rows with an empty group, so
                // general rows still apply. Guid.Empty skips the age filter entirely, and gender
                // below works the same way.
                if (ageGroupUid != Guid.Empty)
                {
                    dynamicQualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                    dynamicQualifier.AppendCondition("AgeGroupUid", ageGroupUid);
                    dynamicQualifier.AppendCondition("AgeGroupUid", Guid.Empty);
                    dynamicQualifier.EndGroupCondition();
                }

                if (genderUid != Guid.Empty)
                {
                    dynamicQualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                    dynamicQualifier.AppendCondition("GenderUid", genderUid);
                    dynamicQualifier.AppendCondition("GenderUid", Guid.Empty);
                    dynamicQualifier.EndGroupCondition();
                }

                dynamicQualifier.AppendCondition("BusinessObject.Hide", false);
                dynamicQualifier.AppendCondition("AnyInactive", false);
                dynamicQualifier.AppendCondition("BusinessObject.EffectiveDefaultFlag", true);
                // The template condition is always added, even for Guid.Empty, while parent system
                // and system are added only when they are not empty.
                dynamicQualifier.AppendCondition("PETemplateUid", peTemplateUid);

                if (peParentSystemUid != Guid.Empty)
                {
                    dynamicQualifier.AppendCondition("PEParentSystemUid", peParentSystemUid);
                }
                if (peSystemUid != Guid.Empty)
                {
                    dynamicQualifier.AppendCondition("PESystemUid", peSystemUid);
                }
                // Each row must resolve as a default for the given clinic center and provider,
                // whose identifiers are written into the SQL as quoted literals. The four hide
                // checks below must all resolve false, at the parent system, system, symptom and
                // description levels.
                dynamicQualifier.AppendCondition("dbo.GetPEDefaultFlag(ViewFindPEDescription.DefaultFlag, '" + clinicCenterUid.ToString() + "', '" + providerUid.ToString() + "', ViewFindPEDescription.DescriptionClinicCenterOverride, ViewFindPEDescription.DescriptionProviderOverride)", true);

                dynamicQualifier.AppendCondition("dbo.GetHideFlag(NULL, '" + clinicCenterUid.ToString() + "', '" + providerUid.ToString() + "', ViewFindPEDescription.ParentSystemClinicCenterOverride, ViewFindPEDescription.ParentSystemProviderOverride)", false);
                dynamicQualifier.AppendCondition("dbo.GetHideFlag(NULL, '" + clinicCenterUid.ToString() + "', '" + providerUid.ToString() + "', ViewFindPEDescription.SystemClinicCenterOverride, ViewFindPEDescription.SystemProviderOverride)", false);
                dynamicQualifier.AppendCondition("dbo.GetHideFlag(NULL, '" + clinicCenterUid.ToString() + "', '" + providerUid.ToString() + "', ViewFindPEDescription.SymptomClinicCenterOverride, ViewFindPEDescription.SymptomProviderOverride)", false);
                dynamicQualifier.AppendCondition("dbo.GetHideFlag('pe', '" + clinicCenterUid.ToString() + "', '" + providerUid.ToString() + "', ViewFindPEDescription.DescriptionClinicCenterOverride, ViewFindPEDescription.DescriptionProviderOverride)", false);

                FetchSpecification<ViewFindPEDescription> fetchSpecification = new FetchSpecification<ViewFindPEDescription>(objectContext);
                fetchSpecification.Qualifier = dynamicQualifier.Qualifer;
                // The query runs with the FORCE ORDER option, and the fetch is timed under the
                // "Query" trace.
                fetchSpecification.Option = "FORCE ORDER";
                IEntityObjectList<ViewFindPEDescription> entityObjectList;
                using (new Neo.Core.PerformanceTrace("Query")) entityObjectList = fetchSpecification.GetObjects(false);
                EntityObjectSerializer entityObjectSerializer = new EntityObjectSerializer(entityObjectList);
                return entityObjectSerializer.DisposeAfterSerialize(objectContext);
            }
            catch (Exception)
            {
                objectContext.Dispose();
                throw;
            }
        }
    }
}
