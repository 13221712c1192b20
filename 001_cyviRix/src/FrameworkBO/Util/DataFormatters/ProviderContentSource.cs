using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public class ProviderContentSource : PersonContentSource
    {
        #region enum FieldNames

        public enum FieldNames
        {
            ProviderFirstName,
            ProviderLastName,
            ProviderMiddleName,
            ProviderFullName,
            ProviderLastCommaFirstName,
            ProviderPrimaryAddressLine1,
            ProviderPrimaryAddressLine2,
            ProviderPrimaryAddressCity,
            ProviderPrimaryAddressState,
            ProviderPrimaryAddressZip,
            ProviderPrimaryAddressFormatted,
            ProviderSecondaryAddressLine1,
            ProviderSecondaryAddressLine2,
            ProviderSecondaryAddressCity,
            ProviderSecondaryAddressState,
            ProviderSecondaryAddressZip,
            ProviderSecondaryAddressFormatted,
            ProviderSpecialty,
            ProviderTitle,
            ProviderPrimaryEmail,
            ProviderSecondaryEmail,
            ProviderCellPhone,
            ProviderFaxPhone,
            ProviderHomePhone,
            ProviderPagerPhone,
            ProviderRxPhone,
            ProviderWorkPhone,
            ProviderMiddleInitial,
            ProviderAKAFirstName,
            ProviderAKALastName,
            ProviderPermanentSignature,
            ProviderIdentifierNPI,
            ProviderIdentifierUPIN,
            ProviderSuffix,
            ProviderMainPhone,
            ProviderDEA,
            ProviderNotes,
            ProviderPracticeName,
            ProviderPersonNotes,
        }

        #endregion

        private enum FormatStyles
        {
            NewLineBetweenItems,
            FirstItemInParenthesesAtEnd,
        }

        private const string TypeName = "Provider";
        private const string MainPhone = "Main Phone";
        private Provider provider;
        private Person person;
        private ListSpecialty specialty;
        private ListServiceSite defaultServiceSite;
        private IEntityObjectList<ClaimFormatValue> claimFormatValues;
        private IEntityObjectList<ProviderSignature> signatures;

        // The following data is used in building XML for the provider fields.  
        // The goal here is to group the full data of an XML field into a single list 
        // of items, so that the original writing of the XML Data fits into a loop.  The list is 
        // to contain the component parts of the field list that would be written.  Later, it
        // becomes a matter of using functions like Join or using more loops, where the lists are
        // created with the provider full name and data to be written for the XML field.

        // XML Names for list and element in list:
        //    ProviderNames/ProviderFullName
        private List<string> fullNames;

        // XML Names for list and element in list:
        //    ProviderNames/ProviderFirstName 
        private List<string> firstNames;

        // XML Names for list and element in list:
        //    ProviderNames/ProviderLastName
        private List<string> lastNames;

        // XML Names for list and element in list
        //    "ProviderNames/ProviderMiddleName
        private List<string> middleNames;

        // XML Names for list and element in list
        //    ProviderNames/ProviderMiddleInitial 
        private List<string> middleInitials;

        // XML Names for list and element in list
        //    ProviderNames/ProviderLastCommaFirstName
        private List<string> lastCommanFirstNames;

        // XML Names for list and element in list
        //    ProviderNames/ProviderTitle
        private List<string> titles;

        // XML Names for list and element in list
        //    ProviderNames/ProviderSuffix
        private List<string> suffixes;

        // XML Names for list and element in list
        //    ProviderNames/ProviderAKAFirstName
        private List<string> akaFirstNames;

        // XML Names for list and element in list
        //    ProviderNames/ProviderAKALastName
        private List<string> akaLastNames;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryAddressFormatted
        private List<(string, string)> primaryAddresses;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryAddressLine1
        private List<(string, string)> primaryAddressLineOnes;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryAddressLine2 
        private List<(string, string)> primaryAddressLineTwos;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderPrimaryAddressCity
        private List<(string, string)> primaryAddressCities;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderPrimaryAddressState 
        private List<(string, string)> primaryAddressStates;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryAddressZip 
        private List<(string, string)> primaryAddressZips;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryAddressCountry
        private List<(string, string)> primaryAddressCountries;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderSecondaryAddressFormatted
        private List<(string, string)> secondaryAddresses;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderSecondaryAddressLine1
        private List<(string, string)> secondaryAddressLineOnes;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderSecondaryAddressLine2
        private List<(string, string)> secondaryAddressLineTwos;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderSecondaryAddressCity 
        private List<(string, string)> secondaryAddressCities;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderSecondaryAddressState 
        private List<(string, string)> secondaryAddressStates;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderSecondaryAddressZip 
        private List<(string, string)> secondaryAddressZips;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderSecondaryAddressCountry 
        private List<(string, string)> secondaryAddressCountries;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderPrimaryEmail
        private List<(string, string)> primaryEmails;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //    ProviderSecondaryEmail
        private List<(string, string)> secondaryEmails;

        // For plural nature of this data is a two item tuple
        // XML Element Names are (In list item order):
        //     ProviderCellPhone
        //     ProviderFaxPhone
        //     ProviderHomePhone
        //     ProviderPagerPhone
        //     ProviderRxPhone
        //     ProviderWorkPhone
        //     ProviderMainPhone
        private List<(string, (string, string))> phones;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderSpecialty
        private List<(string, string)> specialties;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderNotes
        private List<(string, string)> providerNotes;

        // This bit of data may or may not be a subset of the data above in 
        // FullnNames.  This list is made with the Notes from Person table.
        // For list and list item: ProviderPersonNotes
        private List<(string, string)> personNotes;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderPracticeName
        private List<(string, string)> serviceSites;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderDEA
        private List<(string, string)> Deas;

        // XML Names for first element in tuple and for tuple list
        // string item: full name
        //     ProviderIdentifierNPI 
        private List<(string, string)> Npis;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderIdentifierUPIN
        private List<(string, string)> Upins;

        // XML Names for first element in tuple and for tuple list 
        // string item: full name
        //     ProviderPermanentSignature
        private List<(string, (string Signature, List<string> Attributes))> providerSignatures;

        // This is a quick way to turn off writing the name to XML.  If there is only one item in a node
        // then the name of the item is what we don't want to write, because it is our chance to have a
        // name in the parent node.  For instance, we'll want to wrap our <ProviderPermanentSignature> in
        // a <ProviderPermanentSignature><Signature>[signature stuff]</Signature></ProviderPermanentSignature>
        // because it is possible to have more than one signature (like signature and initial, etc.).
        // The name data is something that if applicable, we want to put as an attribute - that is what this
        // field informes us about - if the name  should be included then it is, otherwise, the data that would
        // be added to the XML for the name just shouldn't be added.
        private bool includeNameInData;

        //So we can look at additional field parameters
        private string _fieldParameters;

        private Guid recipientProviderUid = Guid.Empty;

        public ProviderContentSource() { }

        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid providerUid, string data, string fieldParameters)
        {
            _fieldParameters = fieldParameters;
            this.writer = inWriter;
            this.Prefix = prefix;
            if (this.objectContext == null)
                objectContext = context;
            if (LoadData(this.objectContext, providerUid, fieldsRequestedDocument))
                FormatElements();
            // Loaded entities are released after writing so that stale data is not used on the
            // next call. The other Load overloads do the same.
            provider = null;
            person = null;
            specialty = null;
            defaultServiceSite = null;
        }

        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid providerUid, string data, string fieldParameters)
        {
            _fieldParameters = fieldParameters;
            if (this.objectContext == null)
                objectContext = context;
            if (LoadData(this.objectContext, providerUid, fieldsRequestedDocument))
            {
                // This overload writes its own Provider wrapper element tagged with the provider's
                // uid. The writer-taking overload writes into the caller's element.
                InitializeOutput();
                writer.WriteStartElement(TypeName);
                writer.WriteAttributeString("ProviderUid", provider.PersonUid.ToString());
                FormatElements();
                writer.WriteEndElement();
            }
            provider = null;
            person = null;
            specialty = null;
            defaultServiceSite = null;
        }

        public void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, List<PatientProviderRelationship> relationships, string fieldParameters)
        {
            _fieldParameters = fieldParameters;
            // With no relationships, nothing is written and the writer and prefix stay as they
            // were.
            if (relationships == null || relationships.Count == 0)
                return;
            writer = inWriter;
            Prefix = prefix;
            if (this.objectContext == null)
                objectContext = context;
            // This must run after Prefix is assigned, because GetRecipientProviderUid reads
            // Prefix.
            recipientProviderUid = GetRecipientProviderUid();
            // Values are labelled with the owner's name only when more than one relationship
            // exists and no recipient filter is set. With a recipient filter the output is meant
            // for a single party, so labels are dropped even when many relationships are passed
            // in.
            includeNameInData = (relationships.Count > 1 && recipientProviderUid == Guid.Empty);
            // The lists are created fresh on each call. ClearDataLists at the end only empties
            // them and does not set them to null.
            InitDataLists();
            GetProviderData(relationships, fieldsRequestedDocument);
            GetdMedicalServiceProviderData(relationships);
            FormatProviderAndMedicalServiceProviderElements();
            ClearDataLists();
            provider = null;
            person = null;
            specialty = null;
            defaultServiceSite = null;
        }

        private void InitDataLists()
        {
            fullNames = new List<string>();
            firstNames = new List<string>();
            lastNames = new List<string>();
            middleNames = new List<string>();
            middleInitials = new List<string>();
            lastCommanFirstNames = new List<string>();
            titles = new List<string>();
            suffixes = new List<string>();
            akaFirstNames = new List<string>();
            akaLastNames = new List<string>();
            primaryAddresses = new List<(string, string)>();
            primaryAddressLineOnes = new List<(string, string)>();
            primaryAddressLineTwos = new List<(string, string)>();
            primaryAddressCities = new List<(string, string)>();
            primaryAddressStates = new List<(string, string)>();
            primaryAddressZips = new List<(string, string)>();
            primaryAddressCountries = new List<(string, string)>();
            secondaryAddresses = new List<(string, string)>();
            secondaryAddressLineOnes = new List<(string, string)>();
            secondaryAddressLineTwos = new List<(string, string)>();
            secondaryAddressCities = new List<(string, string)>();
            secondaryAddressStates = new List<(string, string)>();
            secondaryAddressZips = new List<(string, string)>();
            secondaryAddressCountries = new List<(string, string)>();
            primaryEmails = new List<(string, string)>();
            secondaryEmails = new List<(string, string)>();
            phones = new List<(string, (string, string))>();
            specialties = new List<(string, string)>();
            providerNotes = new List<(string, string)>();
            personNotes = new List<(string, string)>();
            serviceSites = new List<(string, string)>();
            Deas = new List<(string, string)>();
            Npis = new List<(string, string)>();
            Upins = new List<(string, string)>();
            providerSignatures = new List<(string, (string, List<string>))>();
        }

        private void ClearDataLists()
        {
            fullNames.Clear();
            firstNames.Clear();
            lastNames.Clear();
            middleNames.Clear();
            middleInitials.Clear();
            lastCommanFirstNames.Clear();
            titles.Clear();
            suffixes.Clear();
            akaFirstNames.Clear();
            akaLastNames.Clear();
            primaryAddresses.Clear();
            primaryAddressLineOnes.Clear();
            primaryAddressLineTwos.Clear();
            primaryAddressCities.Clear();
            primaryAddressStates.Clear();
            primaryAddressZips.Clear();
            primaryAddressCountries.Clear();
            secondaryAddresses.Clear();
            secondaryAddressLineOnes.Clear();
            secondaryAddressLineTwos.Clear();
            secondaryAddressCities.Clear();
            secondaryAddressStates.Clear();
            secondaryAddressZips.Clear();
            secondaryAddressCountries.Clear();
            primaryEmails.Clear();
            secondaryEmails.Clear();
            phones.Clear();
            specialties.Clear();
            providerNotes.Clear();
            personNotes.Clear();
            serviceSites.Clear();
            Deas.Clear();
            Npis.Clear();
            Upins.Clear();
            providerSignatures.Clear();
        }

        private void ClearLoadedData()
        {
            provider = null;
            signatures = null;
            person = null;
            claimFormatValues = null;
            specialty = null;
            defaultServiceSite = null;
        }

        public override string Save()
        {
            // When no Load has set a writer, this returns an empty string rather than ending any
            // output.
            if (writer == null)
                return "";
            return TerminateOutput();
        }

        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            // This source does not navigate, so it always returns an empty list.
            return new List<Guid>();
        }

        private bool LoadData(ObjectContext context, Guid providerUid, string fields)
        {
            ClearLoadedData();
            if (this.objectContext == null)
                objectContext = context;

            if (UseContextObjects)
            {
                // The force-reload rule fetches current data instead of reusing an object the
                // context already holds.
                provider = objectContext.GetObjectFromTable<Provider>(providerUid, ObjectContext.LoadRules.PostData | ObjectContext.LoadRules.ForceReload);
                if (provider == null)
                    return false;
                signatures = ObjectContext.EntityMapFactory.CreateEntityList<ProviderSignature>();
                // The newest signature of any kind and the newest permanent signature are both
                // gathered. The permanent one is skipped when it is the same record, so no
                // signature is listed twice.
                ProviderSignature signature = GetSignature(objectContext, providerUid, false);
                if(signature != null)
                    signatures.Add(signature);
                ProviderSignature permanentSignature = GetSignature(objectContext, providerUid, true);
                if (permanentSignature != null && (signature==null || signature.ProviderSignatureUid != permanentSignature.ProviderSignatureUid))
                    signatures.Add(permanentSignature);
            }
            else
            {
                ObjectContextCache ctx = objectContext as ObjectContextCache;
                if (ctx != null)
                    provider = ctx.FetchEntityObject<Provider>("LoadProviderRPN", "@uid", providerUid);
                else
                    provider = objectContext.GetObject<Provider>("LoadProviderRPN", "@uid", providerUid);
                if (provider == null)
                    return false;
                signatures = provider.ProviderSignatureProvider.RelatedEntityObjects;
            }

            person = provider.Person;
            claimFormatValues = provider.ClaimFormatValueProvider.RelatedEntityObjects;
            // The cached answer is removed so that NeedsPermanentSignature recomputes it from this
            // call's field list.
            if (Needs.ContainsKey("NeedsPermanentSignature"))
                Needs.Remove("NeedsPermanentSignature");
            NeedsPermanentSignature(fields);
            if (!provider.IsDBNullValue("SpecialtyUid"))
                specialty = provider.Specialty;
            if (!provider.IsDBNullValue("DefaultServiceSiteUid"))
                defaultServiceSite = provider.DefaultServiceSite;
            return true;
        }

        protected ProviderSignature GetSignature(ObjectContext context, Guid providerUid, bool getPermanent)
        {
            // The loaded mark on ProviderSignature is cleared so the fetch below goes to the data
            // source rather than returning cached results.
            context.UnMarkAsLoaded(typeof(ProviderSignature));
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("ProviderUid", providerUid);
            if (getPermanent)
                qualifier.AppendCondition("IsPermanentSignature", true);
            FetchSpecification<ProviderSignature> fetchSpec = new FetchSpecification<ProviderSignature>(context);
            fetchSpec.Qualifier = qualifier.Qualifer;
            // Sorted newest first with a limit of one, so the most recently modified match is
            // returned.
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) };
            fetchSpec.FetchLimit = 1;
            IEntityObjectList<ProviderSignature> results = fetchSpec.GetObjects(false);
            if(results.Count > 0)
                return results[0];
            return null;
        }

        protected void FormatElements()
        {
            FormatName(TypeName, person);
            if(person.Address1 != null)
                FormatAddress("ProviderPrimary", person.Address1);
            if (person.Address2 != null)
                FormatAddress("ProviderSecondary", person.Address2);
            FormatPhoneAndEmail(TypeName, person);
            FormatElement(FieldNames.ProviderNotes.ToString(), provider.Notes);
            FormatElement(FieldNames.ProviderPersonNotes.ToString(), person.Notes);
            if (specialty != null && specialty.Name != null && specialty.Name.Length > 0)
                FormatElement(FieldNames.ProviderSpecialty.ToString(), specialty.Name);
            if (defaultServiceSite != null)
            {
                if (defaultServiceSite.FormalName != null && defaultServiceSite.FormalName.Length > 0)
                    FormatElement(FieldNames.ProviderPracticeName.ToString(), defaultServiceSite.FormalName);
                else if (defaultServiceSite.Name != null && defaultServiceSite.Name.Length > 0)
                    FormatElement(FieldNames.ProviderPracticeName.ToString(), defaultServiceSite.Name);
            }
            if (claimFormatValues != null && claimFormatValues.Count > 0)
            {
                bool needsDEA = true;
                bool needsNPI = true;
                bool needsUPIN = true;
                foreach (ClaimFormatValue cfv in claimFormatValues)
                {
                    if (!string.IsNullOrEmpty(cfv.Value))
                    {
                        if (needsDEA)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.DEAClaimFormatValueTypeUid))
                            {
                                FormatElement(FieldNames.ProviderDEA.ToString(), cfv.Value);
                                needsDEA = false;
                            }
                        if (needsNPI)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.NPIClaimFormatValueTypeUid))
                            {
                                FormatElement(FieldNames.ProviderIdentifierNPI.ToString(), cfv.Value);
                                needsNPI = false;
                                // The continue skips the UPIN test and the early exit for this
                                // value. This is harmless, since a value has only one type.
                                continue;
                            }
                        if (needsUPIN)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.UPINClaimFormatValueTypeUid))
                            {
                                FormatElement(FieldNames.ProviderIdentifierUPIN.ToString(), cfv.Value);
                                needsUPIN = false;
                            }
                        if (!needsDEA && !needsNPI && !needsUPIN)
                            break;
                    }
                }
            }
            (string Signature, List<string> Attributes) attributes = GetSignatureAttributes();
            // A signature is written only when it has data and attributes. Otherwise the element
            // is omitted entirely.
            if (!string.IsNullOrEmpty(attributes.Signature) && attributes.Attributes?.Count > 0)
                FormatElement(FieldNames.ProviderPermanentSignature.ToString(), attributes.Signature, attributes.Attributes);
        }

        private (string Signature, List<string> Attributes) GetSignatureAttributes()
        {
            if (signatures != null && signatures.Count > 0 && NeedsPermanentSignature(null))
            {
                List<string> attributes = new List<string>();
                ProviderSignature signature = signatures[0];
                // When there are several signatures they are sorted newest first and the newest
                // permanent one is used. If none is permanent, signatures[0] is kept, and that is
                // the first item as it was before the sort.
                if (signatures.Count > 1)
                {
                    signatures.Sort("LastModifiedDate", SortDirection.Descending);
                    foreach (ProviderSignature sig in signatures)
                        if (sig.IsPermanentSignature)
                        {
                            signature = sig;
                            break;
                        }
                }
                attributes.Clear();
                attributes.Add("ProviderName");
                attributes.Add(this.provider.Person.FullName);
                attributes.Add("Uid");
                attributes.Add(signature.ProviderSignatureUid.ToString());
                attributes.Add("Encoded");
                attributes.Add("true");
                attributes.Add("Format");
                if (signature.IsImage)
                    attributes.Add("bitmap");
                else
                    attributes.Add("ink");
                attributes.Add("Length");
                // The length is the number of raw bytes before Base64 encoding, not the length of
                // the encoded text.
                attributes.Add(signature.Signature.Length.ToString());
                return (Convert.ToBase64String(signature.Signature), attributes);
            }
            return (null, null);
        }

        protected void FormatProviderAndMedicalServiceProviderElements()
        {
            FormatNames();
            FormatAddresses();
            FormatEmails();
            FormatNotes();
            FormatSpecialties();
            FormatServiceSites();
            FormatClaims();
            FormatSignatures();
            FormatPhones();
        }

        private void GetProviderData(List<PatientProviderRelationship> relationships, string fieldsRequestedDocument)
        {
            List<PatientProviderRelationship> providerRelationships =
                relationships.Where(rel => (recipientProviderUid != Guid.Empty) ?
                    rel.ProviderUid == recipientProviderUid : NeitherNullNorEmptyGuid(rel.ProviderUid))
                    .ToList();
            if (providerRelationships.Count == 0)
                return;
            List<Guid> processedProviders = new List<Guid>();
            providerRelationships.ForEach(relationship =>
            {
                // Take one of one provider's relationships and process all relationships to get data 
                // to define several lists here that will later be used to format the entire field of data.
                if (processedProviders.Any(guid => guid == relationship.ProviderUid))
                    return; // Get out of here if this provider has been processed.
                processedProviders.Add(relationship.ProviderUid);
                // LoadData overwrites the provider, person, specialty, service site, claim values
                // and signatures fields. Every Get* call below reads those fields, so they must
                // run inside this block and before the next provider is loaded.
                if (LoadData(objectContext, relationship.ProviderUid, fieldsRequestedDocument))
                {
                    // The practices linked to this provider are taken from the full relationship
                    // list, not the filtered one. Their names are appended in parentheses after
                    // the provider's name.
                    var mspRelationships = relationships.Where(rel => (rel.ProviderUid == relationship.ProviderUid) && NeitherNullNorEmptyGuid(rel.MedicalServicesProviderUid)).ToList();
                    GetProviderAndMedicalServiceProviderNames(mspRelationships);
                    GetProviderPhonesAndAddresses();
                    GetProviderEmailsAndNotes();
                    GetProviderOtherData();
                }
            });
        }

        private void GetdMedicalServiceProviderData(List<PatientProviderRelationship> relationships)
        {
            // This code gets MedicalServicesProvider data where there are one or more relationships defined and there is no provider.
            List<PatientProviderRelationship> medicalServiceProviderRelationships =
                relationships.Where(rel => (recipientProviderUid != Guid.Empty) ?
                    rel.MedicalServicesProviderUid == recipientProviderUid : NeitherNullNorEmptyGuid(rel.MedicalServicesProviderUid))
                                .ToList();
            if (medicalServiceProviderRelationships.Count == 0)
                return;
            // Practices that have a provider on any relationship already appear inside that
            // provider's name. Only practices with no provider at all are added here as standalone
            // names.
            var mspsWithProviders = relationships.Where(rel => NeitherNullNorEmptyGuid(rel.ProviderUid) && NeitherNullNorEmptyGuid(rel.MedicalServicesProviderUid)).ToList();
            var mspsWithoutProviders = medicalServiceProviderRelationships.Where(rel => !mspsWithProviders.Exists(mwp => mwp.MedicalServicesProviderUid == rel.MedicalServicesProviderUid)).ToList();
            if(mspsWithoutProviders.Count > 0)
            {
                // Take all MedicalServiceProvider relationships where the provider is not defined and process to get data 
                // to define several lists here that will later be used to format the entire field of data.
                // This adds these medical service provider names to the full names list. 
                var names = GetMedicalServiceProviderNames(mspsWithoutProviders);
                // These practice names join fullNames, but firstNames and lastNames get no
                // matching entry. The lists can therefore differ in length.
                fullNames.AddRange(names);
            }
            // Take all MedicalServiceProvider relationships previously grabbed and process to get data 
            // to define several lists here that will later be used to format the entire field of data.
            GetMedicalServiceProviderPhonesAndAddresses(medicalServiceProviderRelationships);
            GetMedicalServiceProviderEmails(medicalServiceProviderRelationships);
            // Notes are taken from every relationship, not only the filtered ones, so a recipient
            // filter does not restrict notes.
            GetMedicalServiceProviderNotes(relationships);
        }

        private void GetProviderAndMedicalServiceProviderNames(List<PatientProviderRelationship> relationships)
        {
            // First get the name for the given provider's provider's name and add that to the list of data.
            string fullName = GetProviderFullName();
            // Next get the list of all Medical Service Provider names for the given data set as a list of string.
            List<string> mspNames = GetMedicalServiceProviderNames(relationships);
            // Using that list of names, format the string to concatenate all names with ", " after the provider's name.
            if (mspNames.Count > 0)
                fullName += " (" + string.Join(", ", mspNames) + ")";
            // Add all names to the full names list.
            fullNames.Add(fullName);
            // Add all names to the respective lists of names
            string firstName = person.FirstName;
            string lastName = person.LastName;
            string middleName = person.MiddleName?.Trim();
            firstNames.Add(firstName);
            lastNames.Add(lastName);
            // Middle names and initials are added only when present. These lists can therefore be
            // shorter than firstNames and no longer line up with it by index.
            if (!string.IsNullOrEmpty(middleName))
            {
                middleNames.Add(middleName);
                // Takes the first character of the trimmed middle name plus a period, for example
                // "Beth" gives "B.".
                middleInitials.Add(middleName.Substring(0, 1) + ".");
            }
            // A missing middle name or suffix leaves doubled or trailing spaces. Trim removes only
            // the outer ones, so "Cole, Ann  Jr" can keep an inner double space.
            string lastCommafirstName = lastName + ", " + firstName + " " + middleName + " " + person.Suffix;
            lastCommanFirstNames.Add(lastCommafirstName.Trim());
            if(!string.IsNullOrEmpty(person.Prefix))
                titles.Add(person.Prefix.Trim());
            if(!string.IsNullOrEmpty(person.Suffix))
                suffixes.Add(person.Suffix);
            if(!string.IsNullOrEmpty(person.AkaFirstName))
                akaFirstNames.Add(person.AkaFirstName);
            if(!string.IsNullOrEmpty(person.AkaLastName))
                akaLastNames.Add(person.AkaLastName);
        }

        private List<string> GetMedicalServiceProviderNames(List<PatientProviderRelationship> relationships)
        {
            List<string> mspNames = new List<string>();
            if (relationships.Count == 0)
                return mspNames;
            relationships.ForEach(ppr =>
            {
                // MedicalServicesProvider is dereferenced without a null check here. The callers
                // filter to relationships with a non-empty MedicalServicesProviderUid first.
                Corporation msp = ppr.MedicalServicesProvider.Corporation;
                if (!string.IsNullOrEmpty(msp?.Name))
                    mspNames.Add(msp.Name);
            });
            return mspNames;
        }

        private void GetProviderPhonesAndAddresses()
        {
            AddPhones(person.FullName, person.Phone1, person.Phone2, person.Phone3, person.Phone4);
            string primaryAddress = GetFormattedAddress(person.Address1);
            string secondaryAddress = GetFormattedAddress(person.Address2);
            if (!string.IsNullOrEmpty(primaryAddress))
                primaryAddresses.Add((person.FullName, primaryAddress));
            if (!string.IsNullOrEmpty(secondaryAddress))
                secondaryAddresses.Add((person.FullName, secondaryAddress));
            AddPrimaryAddressComponents(person.FullName, person.Address1);
            AddSecondaryAddressComponents(person.FullName, person.Address2);
        }

        private void GetMedicalServiceProviderPhonesAndAddresses(List<PatientProviderRelationship> relationships)
        {
            relationships.ForEach(ppr =>
            {
                Corporation msp = ppr.MedicalServicesProvider.Corporation;
                // Practices without a corporation name are skipped entirely, because the name is
                // the label every value is filed under.
                if (string.IsNullOrEmpty(msp?.Name))
                    return;
                AddPhones(msp.Name, msp.Phone1, msp.Phone2, msp.Phone3, msp.Phone4);
                string primaryAddress = GetFormattedAddress(msp.Address);
                if (!string.IsNullOrEmpty(primaryAddress))
                    primaryAddresses.Add((msp.Name, primaryAddress));
                AddPrimaryAddressComponents(msp.Name, msp.Address);
            });
        }

        private void GetProviderEmailsAndNotes()
        {
            if (!string.IsNullOrEmpty(person.Email1))
                primaryEmails.Add((person.FullName, person.Email1));
            if (!string.IsNullOrEmpty(person.Email2))
                secondaryEmails.Add((person.FullName, person.Email2));
            if(!string.IsNullOrEmpty(person.Notes))
                personNotes.Add(((person.FullName, person.Notes)));
        }

        private void GetMedicalServiceProviderEmails(List<PatientProviderRelationship> relationships)
        {
            relationships.ForEach(ppr =>
            {
                Corporation msp = ppr.MedicalServicesProvider.Corporation;
                if (string.IsNullOrEmpty(msp?.Name))
                    return;
                if(!string.IsNullOrEmpty(msp.Email1))
                    primaryEmails.Add((msp.Name, msp.Email1));
                if(!string.IsNullOrEmpty(msp.Email2))
                    secondaryEmails.Add((msp.Name, msp.Email2));
            });
        }

        private void GetMedicalServiceProviderNotes(List<PatientProviderRelationship> relationships)
        {
            // This used to get a series of names for each provider that may have included an 
            // individual person or a practice name or both.
            relationships.ForEach(ppr =>
            {
                if (string.IsNullOrEmpty(ppr.Notes))
                    return;
                Corporation msp = ppr.MedicalServicesProvider?.Corporation;
                string providerName = ppr.Provider?.Person.FullDisplayName;
                // The label is "Provider, Practice" when both names exist, otherwise whichever one
                // exists. It can be null when neither does.
                string name = (!string.IsNullOrEmpty(providerName)) ?
                    ((!string.IsNullOrEmpty(msp?.Name)) ? providerName + ", " + msp.Name : providerName) : msp?.Name;
                providerNotes.Add((name, ppr.Notes));
            });
        }

        private void GetProviderOtherData()
        {
            if (!string.IsNullOrEmpty(specialty?.Name))
                specialties.Add((person.FullName, specialty.Name));
            // The ?? only falls back when FormalName is null, so an empty FormalName hides Name.
            // FormatElements, by contrast, checks for empty strings.
            string practiceName = defaultServiceSite?.FormalName ?? defaultServiceSite?.Name;
            if (!string.IsNullOrEmpty(practiceName))
                serviceSites.Add((person.FullName, practiceName));
            if (claimFormatValues != null && claimFormatValues.Count > 0)
            {
                bool needsDEA = true;
                bool needsNPI = true;
                bool needsUPIN = true;
                foreach (ClaimFormatValue cfv in claimFormatValues)
                {
                    if (!string.IsNullOrEmpty(cfv.Value))
                    {
                        if (needsDEA)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.DEAClaimFormatValueTypeUid))
                            {
                                Deas.Add((person.FullName, cfv.Value));
                                needsDEA = false;
                            }
                        if (needsNPI)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.NPIClaimFormatValueTypeUid))
                            {
                                Npis.Add((person.FullName, cfv.Value));
                                needsNPI = false;
                                continue;
                            }
                        if (needsUPIN)
                            if (cfv.ClaimFormatValueTypeUid.Equals(SystemGuid.UPINClaimFormatValueTypeUid))
                            {
                                Upins.Add((person.FullName, cfv.Value));
                                needsUPIN = false;
                            }
                        if (!needsDEA && !needsNPI && !needsUPIN)
                            break;
                    }
                }
            }
            (string Signature, List<string> Attributes) attributes = GetSignatureAttributes();
            if (!string.IsNullOrEmpty(attributes.Signature) && attributes.Attributes?.Count > 0)
                providerSignatures.Add((person.FullName, (attributes.Signature, attributes.Attributes)));
        }

        private string GetProviderFullName()
        {
            string mi = person.MiddleName ?? "";
            string suffix = person.Suffix ?? "";
            string name =
                person.FirstName + " " +
                ((mi.Length > 0) ? mi + " " : "") +
                person.LastName +
                ((suffix.Length > 0) ? " " + suffix : "");
            // Replace white space with a single space (this accounts for \r\n and \t and multiple spaces).
            name = System.Text.RegularExpressions.Regex.Replace(name, @"\s+", " ");
            return name;
        }

        private string GetFormattedAddress(Address address)
        {
            if (address == null)
               return "";
            StringBuilder addr = (new StringBuilder(""));
            if (!string.IsNullOrEmpty((string)address.Address1))
                addr.Append(address.Address1 + newlineInXml);
            if (!string.IsNullOrEmpty((string)address.Address2))
                addr.Append(address.Address2 + newlineInXml);
            if (!string.IsNullOrEmpty((string)address.City))
                addr.Append(address.City);
            // The comma and state are always appended, even when the city or state is empty. For
            // example, City "Troy", State "NY" and Zip "12180" give "Troy, NY  12180".
            addr.Append(", " + address.State);
            if (!string.IsNullOrEmpty((string)address.Zip))
                addr.Append("  " + address.Zip);
            if (!string.IsNullOrEmpty((string)address.Country))
                addr.Append("  " + address.Country);
            return addr.ToString();
        }

        private void AddPrimaryAddressComponents(string name, Address address)
        {
            if (address == null)
                return;
            if (!string.IsNullOrEmpty((string)address.Address1))
                primaryAddressLineOnes.Add((name, address.Address1));
            if (!string.IsNullOrEmpty((string)address.Address2))
                primaryAddressLineTwos.Add((name, address.Address2));
            if (!string.IsNullOrEmpty((string)address.City))
                primaryAddressCities.Add((name, address.City));
            if (!string.IsNullOrEmpty((string)address.State))
                primaryAddressStates.Add((name, address.State));
            if (!string.IsNullOrEmpty((string)address.Zip))
                primaryAddressZips.Add((name, address.Zip));
            if (!string.IsNullOrEmpty((string)address.Country))
                primaryAddressCountries.Add((name, address.Country));
        }

        private void AddSecondaryAddressComponents(string name, Address address)
        {
            if (address == null)
                return;
            if (!string.IsNullOrEmpty((string)address.Address1))
                secondaryAddressLineOnes.Add((name, address.Address1));
            if (!string.IsNullOrEmpty((string)address.Address2))
                secondaryAddressLineTwos.Add((name, address.Address2));
            if (!string.IsNullOrEmpty((string)address.City))
                secondaryAddressCities.Add((name, address.City));
            if (!string.IsNullOrEmpty((string)address.State))
                secondaryAddressStates.Add((name, address.State));
            if (!string.IsNullOrEmpty((string)address.Zip))
                secondaryAddressZips.Add((name, address.Zip));
            if (!string.IsNullOrEmpty((string)address.Country))
                secondaryAddressCountries.Add((name, address.Country));
        }

        private void AddPhones(string name, Phone phone1, Phone phone2, Phone phone3, Phone phone4)
        {
            // Each non-empty phone is added under "<type> Phone". Phone1 is then added a second
            // time as "Main Phone", so the main number appears twice in the phone list.
            new List<Phone> { phone1, phone2, phone3, phone4 }
                .ForEach(phone => {
                    if (!string.IsNullOrEmpty(phone?.PhoneNumber))
                        phones.Add((name, (MakeValidXMLName(phone.PhoneType) + " Phone", phone.PhoneNumber)));
                });
            if (!string.IsNullOrEmpty(phone1?.PhoneNumber))
                phones.Add((name, (MainPhone, phone1.PhoneNumber)));
        }

        private void FormatNames()
        {
            if (fullNames.Count == 0)
                return;
            // Ensure that the names are alphabetical.
            fullNames.Sort();
            writer.WriteStartElement(Prefix + "ProviderNames");
            FormatElement("ProviderFullName", string.Join(newlineInXml, fullNames));
            FormatElement("ProviderFirstName", string.Join(newlineInXml, firstNames));
            FormatElement("ProviderLastName", string.Join(newlineInXml, lastNames));
            FormatElement("ProviderMiddleName", string.Join(newlineInXml, middleNames));
            FormatElement("ProviderLastCommaFirstName", string.Join(newlineInXml, lastCommanFirstNames));
            if(middleInitials.Count > 0)
                FormatElement("ProviderMiddleInitial", string.Join(newlineInXml, middleInitials));
            if (titles.Count > 0)
                FormatElement("ProviderTitle", string.Join(newlineInXml, titles));
            if (suffixes.Count > 0)
                FormatElement("ProviderSuffix", string.Join(newlineInXml, suffixes));
            if (akaFirstNames.Count > 0)
                FormatElement("ProviderAKAFirstName", string.Join(newlineInXml, akaFirstNames));
            if (akaLastNames.Count > 0)
                FormatElement("ProviderAKALastName", string.Join(newlineInXml, akaLastNames));
            writer.WriteEndElement();
        }

        private void FormatAddresses()
        {
            if (primaryAddresses.Count == 0 && secondaryAddresses.Count == 0)
                return;
            var primAddrVals = GetFormattedData(primaryAddresses);
            var secAddrVals = GetFormattedData(secondaryAddresses);
            if (primAddrVals.Count > 0)
            {
                writer.WriteStartElement(Prefix + "ProviderPrimaryAddresses");
                // A trailing newline is appended only to the formatted address block, not to the
                // individual address parts.
                FormatElement("ProviderPrimaryAddressFormatted", string.Join(newlineInXml, primAddrVals) + newlineInXml);
                var addrVals = GetFormattedData(primaryAddressLineOnes);
                if(addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressLine1", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(primaryAddressLineTwos);
                if(addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressLine2", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(primaryAddressCities);
                if(addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressCity", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(primaryAddressStates);
                if (addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressState", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(primaryAddressZips);
                if (addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressZip", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(primaryAddressCountries);
                if (addrVals.Count > 0)
                    FormatElement("ProviderPrimaryAddressCountry", string.Join(newlineInXml, addrVals));
                writer.WriteEndElement();
            }
            if (secAddrVals.Count > 0)
            {
                writer.WriteStartElement(Prefix + "ProviderSecondaryAddresses");
                FormatElement("ProviderSecondaryAddressFormatted", string.Join(newlineInXml, secAddrVals) + newlineInXml);
                var addrVals = GetFormattedData(secondaryAddressLineOnes);
                if(addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressLine1", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(secondaryAddressLineTwos);
                if(addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressLine2", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(secondaryAddressCities);
                if(addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressCity", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(secondaryAddressStates);
                if (addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressState", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(secondaryAddressZips);
                if (addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressZip", string.Join(newlineInXml, addrVals));
                addrVals = GetFormattedData(secondaryAddressCountries);
                if (addrVals.Count > 0)
                    FormatElement("ProviderSecondaryAddressCountry", string.Join(newlineInXml, addrVals));
                writer.WriteEndElement();
            }
        }
        
        private void FormatEmails()
        {
            if (primaryEmails.Count == 0 && secondaryEmails.Count == 0)
                return;
            var primaryEmailsVals = GetFormattedData(primaryEmails, FormatStyles.FirstItemInParenthesesAtEnd);
            var secondaryEmailsVals = GetFormattedData(secondaryEmails, FormatStyles.FirstItemInParenthesesAtEnd);
            if (primaryEmailsVals.Count > 0)
                FormatElement("ProviderPrimaryEmail", string.Join(newlineInXml, primaryEmailsVals));
            if (secondaryEmailsVals.Count > 0)
                FormatElement("ProviderSecondaryEmail", string.Join(newlineInXml, secondaryEmailsVals));
        }

        private void FormatNotes()
        {
            if (personNotes.Count == 0 && providerNotes.Count == 0)
                return;
            var personNotesVals = GetFormattedData(personNotes);
            var providerNotesVals = GetFormattedData(providerNotes);
            if (personNotesVals.Count > 0)
                FormatElement(FieldNames.ProviderPersonNotes.ToString(), string.Join(newlineInXml, personNotesVals));
            if (providerNotesVals.Count > 0)
                FormatElement(FieldNames.ProviderNotes.ToString(), string.Join(newlineInXml, providerNotesVals));
        }

        private void FormatSpecialties()
        {
            var specialtiesVals = GetFormattedData(specialties);
            if (specialtiesVals.Count > 0)
                FormatElement(FieldNames.ProviderSpecialty.ToString(), string.Join(newlineInXml, specialtiesVals));
        }

        private void FormatServiceSites()
        {
            var serviceSitesVals = GetFormattedData(serviceSites);
            if (serviceSitesVals.Count > 0)
                FormatElement(FieldNames.ProviderPracticeName.ToString(), string.Join(newlineInXml, serviceSitesVals));
        }

        private void FormatClaims()
        {
            if (Deas.Count == 0 && Npis.Count == 0 && Upins.Count == 0)
                return;
            var deaVals = GetFormattedData(Deas);
            var npiVals = GetFormattedData(Npis);
            var upinVals = GetFormattedData(Upins);
            if (deaVals.Count > 0)
                FormatElement(FieldNames.ProviderDEA.ToString(), string.Join(newlineInXml, deaVals));
            if (npiVals.Count > 0)
                FormatElement(FieldNames.ProviderIdentifierNPI.ToString(), string.Join(newlineInXml, npiVals));
            if (upinVals.Count > 0)
                FormatElement(FieldNames.ProviderIdentifierUPIN.ToString(), string.Join(newlineInXml, upinVals));
        }

        private void FormatSignatures()
        {
            if (providerSignatures.Count == 0)
                return;
            writer.WriteStartElement(Prefix + FieldNames.ProviderPermanentSignature.ToString());
            writer.WriteAttributeString("Type", "SignatureList");
            // Each entry becomes a Signature child. Its owner's name is written as an Annotate
            // attribute only when labels are on.
            providerSignatures.ForEach(provSig =>
            {
                writer.WriteStartElement("Signature");
                if (includeNameInData)
                    writer.WriteAttributeString("Annotate", provSig.Item1);
                bool isName = true;
                string name = "";
                // Attributes is a flat list of alternating name and value entries, for example
                // ["Uid", "x", "Format", "ink"]. They are consumed two at a time, so the list must
                // have an even count or the last name is dropped.
                provSig.Item2.Attributes.ForEach(attr =>
                {
                    if(isName)
                    {
                        isName = false;
                        name = attr;
                        return;
                    }
                    isName = true;
                    writer.WriteAttributeString(name, attr);
                });

                // Now add the base 64 encoded data.
                if (!string.IsNullOrEmpty(provSig.Item2.Signature))
                    writer.WriteString(provSig.Item2.Signature);
                writer.WriteEndElement(); // "Signature"
            });
            writer.WriteEndElement(); // FieldNames.ProviderPermanentSignature
        }

        private void FormatPhones()
        {
            if (phones.Count == 0)
                return;
            writer.WriteStartElement(Prefix + "ProviderPhones");
            var allPhones = GetPhones(phones);
            if(allPhones.Count > 0)
                FormatElement("ProviderAllPhone", string.Join(newlineInXml, allPhones));
            // GetPhoneTypes removes duplicates. A type shared by several phones is written once,
            // holding all phones of that type.
            GetPhoneTypes().ForEach(phoneType => {
                var phonesByType = GetPhones(phoneType);
                var allPhonesByType = GetPhones(phonesByType);
                if(allPhonesByType.Count > 0)
                    FormatElement(TypeName + phoneType.Replace(" ", ""), string.Join(newlineInXml, allPhonesByType));
            });
            writer.WriteEndElement(); // ProviderPhones
        }

        private List<string> GetPhoneTypes()
        {
            return phones.Select(phone => phone.Item2.Item1).Distinct().ToList();
        }

        private List<(string, (string, string))> GetPhones(string phoneType)
        {
            return phones.Where(phone => phone.Item2.Item1 == phoneType).ToList();
        }

        /// <summary>
        /// Within a group, each number ends with "=" as a separator, which is then turned into two
        /// spaces. This assumes the phone text itself contains no "=".
        /// </summary>
        private List<string> GetPhones(List<(string, (string, string))> phonesList)
        {
            List<string> retPhones = new List<string>();
            string name = "";
            StringBuilder strBld = new StringBuilder();
            if (includeNameInData)
            {
                phonesList.ForEach(phone =>
                {
                    // A new name block starts only when the name changes from the previous entry.
                    // Entries for one name must therefore be adjacent, or that name's header
                    // repeats.
                    if (string.IsNullOrEmpty(name) || name != phone.Item1)
                    {
                        if (strBld.Length > 0)
                        {
                            // Every block except the last gets a trailing newline. The last block
                            // is added after the loop without one.
                            retPhones.Add(strBld.ToString().Replace("=", "  ").Trim() + newlineInXml);
                            strBld.Clear();
                        }
                        name = phone.Item1;
                        strBld.Append(name + newlineInXml);
                    }
                    strBld.Append(phone.Item2.Item1 + ": " + phone.Item2.Item2 + "=");
                });
            }
            else
            {
                phonesList.ForEach(phone => {
                    strBld.Append(phone.Item2.Item1 + ": " + phone.Item2.Item2 + "=");
                });
            }
            if (strBld.Length > 0)
                retPhones.Add(strBld.ToString().Replace("=", "  ").Trim());
            return retPhones;
        }

        private List<string> GetFormattedData(List<(string, string)> data, FormatStyles styleForMultipleItems = FormatStyles.NewLineBetweenItems)
        {
            //if we aren't including names in the output, just return the data
            List<string> dataList = new List<string>();
            if (data.Count == 0)
                return dataList;
            if (includeNameInData)
            {
                if (data.Count > 0)
                {
                    if (styleForMultipleItems == FormatStyles.FirstItemInParenthesesAtEnd)
                        dataList = data.Select(dt => dt.Item2 + " (" + dt.Item1 + ")").ToList();
                    else
                        dataList = data.Select(dt => dt.Item1 + newlineInXml + dt.Item2 + newlineInXml).ToList();
                }
            }
            else if (data.Count > 0)
                dataList = data.Select(dt => (dt.Item2 ?? "")).ToList();
            return dataList;
        }

        private Guid GetRecipientProviderUid()
        {
            if (string.IsNullOrEmpty(_fieldParameters))
                return Guid.Empty;

            // A recipient filter is honoured only when the prefix is exactly "ReferTo". Under any
            // other prefix every relationship is used, even if a RecipientProviderUid is supplied.
            if (Prefix != "ReferTo")
                return Guid.Empty;

            XmlDocument doc = new XmlDocument();
            // The parameters are wrapped in a Root element so that a fragment with several sibling
            // elements still parses as one document. Malformed parameter text makes LoadXml throw.
            doc.LoadXml("<Root>" + _fieldParameters + "</Root>");
            var nodes = doc.SelectNodes("Root/RecipientProviderUid");
            if (nodes == null || nodes.Count < 1)
                return Guid.Empty;
            foreach (XmlNode node in nodes)
            {
                string sNodeName = node.Name;
                {
                    switch (sNodeName)
                    {
                        case "RecipientProviderUid":
                            // Returns on the first RecipientProviderUid node; later ones are
                            // ignored. Non-blank text that is not a GUID makes the Guid
                            // constructor throw, and the exception leaves this method uncaught.
                            return string.IsNullOrWhiteSpace(node.InnerText) ? Guid.Empty : new Guid(node.InnerText);
                        default:
                            break;
                    }
                }
            }
            return Guid.Empty;
        }

        private static bool NeitherNullNorEmptyGuid(Guid guid) => !NullNorEmptyGuid(guid);

        private static bool NullNorEmptyGuid(Guid guid) => guid == Guid.Empty;

        // Get if the document wants info from the permanent signature.  If so - then load it.
        private bool NeedsPermanentSignature(string fields)
        {
            bool answer = false;
            // The answer is cached in Needs after its first computation. LoadData removes the
            // entry before recomputing, so each load re-evaluates it against that load's field
            // list.
            if (Needs.TryGetValue("NeedsPermanentSignature", out answer))
                return answer;
            // A null field list means the requested fields are unknown. It returns true without
            // caching, so the signature is included rather than risk omitting it.
            if (fields == null)
                return true; // We dont' know what is requested, try to find it
            // This is a substring test on the requested-fields text, using the current Prefix.
            if (fields.Contains(Prefix + FieldNames.ProviderPermanentSignature.ToString()))
                answer = true;
            Needs.Add("NeedsPermanentSignature", answer);
            return answer;
        }
    }
}
