/*
 * Loads the active add-ins of the FHIR client add-in type through the object context and turns
 * each one's XML ConfigurationData into a FHIRClientConfiguration. Every public overload takes the
 * same path: SelectFHIRClientAddIns builds the query, optionally narrowed to given add-in UIDs,
 * and GetFHIRClientConfiguration deserializes the results. The first overload then keeps only the
 * configurations whose patient and visit flags both equal the requested values.
 */
using AppService.Core.Models.AddIn;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FrameworkBO.Server.AddIns
{
    public class AddInFHIRClientService : cyviRix.FrameworkBO.Interfaces.IAddInFHIRClientService
    {
        public List<FHIRClientConfiguration> SelectFHIRClientConfigurations(ObjectContext objectContext, bool patientContext, bool visitContext, Guid[] addInUIds = null)
        {
            var addIns = SelectFHIRClientAddIns(objectContext, addInUIds);
            var _fhirClientConf= GetFHIRClientConfiguration(addIns);

            // Both flags must match exactly, so a request for patientContext true and visitContext
            // false drops a configuration flagged true for both.
            return _fhirClientConf
                    .Where(c => c.PatientContext == patientContext && c.VisitContext == visitContext)
                    .ToList();
        }

        public FHIRClientConfiguration SelectFHIRClientConfigurations(ObjectContext objectContext, Guid addInUId)
        {
            // Resolves to the Guid[] overload and yields null when the add-in is not found, is
            // inactive, is of another type or has blank configuration data.
            return SelectFHIRClientConfigurations(objectContext, new[] { addInUId }).FirstOrDefault();
        }

        public IEnumerable<FHIRClientConfiguration> SelectFHIRClientConfigurations(ObjectContext objectContext, Guid[] addInUIds = null)
        {
            var addIns = SelectFHIRClientAddIns(objectContext, addInUIds);
            return GetFHIRClientConfiguration(addIns);
        }

        private IEnumerable<ListAddIn> SelectFHIRClientAddIns(ObjectContext objectContext, Guid[] addInUIds = null)
        {
            var qualifier = new FluentDynamicQualifier()
                            .AppendCondition("Inactive", false)
                            .AppendCondition("RelAddInTypeAddIn.AddInTypeUid", SystemGuid.AddInType_FHIR_Client);

            // A null array means no UID filter, so every active FHIR client add-in is returned.
            if (addInUIds != null)
            {
                qualifier.AppendInCondition("AddInUid", addInUIds);
            }

            var fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListAddIn), true))
            {
                Qualifier = qualifier.Qualifier
            };
            var addInsBO = objectContext.GetObjects<ListAddIn>(fetchSpec);
            return addInsBO;
        }

        private List<FHIRClientConfiguration> GetFHIRClientConfiguration(IEnumerable<ListAddIn> addIns)
        {
            var _fhirClientConfigurations = new List<FHIRClientConfiguration>();
            XmlSerializer serializer = new XmlSerializer(typeof(FHIRClientConfiguration));
            foreach (var addIn in addIns)
            {
                // Add-ins with blank configuration are skipped rather than producing an empty
                // configuration, so the result can be shorter than the add-in list.
                if (!string.IsNullOrWhiteSpace(addIn.ConfigurationData))
                {
                    using (var stringReader = new StringReader(addIn.ConfigurationData))
                    {
                        // Deserialization errors are not caught here, so one malformed
                        // configuration makes the whole call throw.
                        _fhirClientConfigurations.Add((FHIRClientConfiguration)serializer.Deserialize(stringReader));
                    }
                }
            }
            return _fhirClientConfigurations;
        }


    }
}
