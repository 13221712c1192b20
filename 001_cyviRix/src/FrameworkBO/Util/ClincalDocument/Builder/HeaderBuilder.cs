/*
 * Fills the header of a clinical document from a header data object, writing straight into the
 * document passed to the constructor. The helper interface supplies the conversions: identifiers,
 * names, addresses, telecoms, the patient role and time formatting. BuildForStructuredDocument
 * runs the full sequence of header steps, while BuildForUnstructuredDocument runs only the realm
 * header, record target, authors and custodian. The steps assign whole arrays or objects, so
 * calling a build method again replaces earlier values rather than appending to them.
 */
using Surescripts.CdaR2;
using System;
using System.Collections.Generic;
using System.Linq;
using DateTimeUtil = FrameworkBO.Util.ClincalDocument.Support.DateTimeUtil;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.Interface;

namespace FrameworkBO.Util.ClincalDocument.Builder
{
    internal class HeaderBuilder
    {
        private readonly IBuilderHelpers helpers;
        private readonly POCD_MT000040ClinicalDocument clinicalDocument;
        private readonly ClinicalDocumentHeaderData headerData;

        /// <summary>
        /// All three arguments are stored as given, and the document is shared with the caller, who
        /// sees the header appear on it after a build call.
        /// </summary>
        public HeaderBuilder(IBuilderHelpers helpers, POCD_MT000040ClinicalDocument clinicalDocument, ClinicalDocumentHeaderData headerData)
        {
            this.clinicalDocument = clinicalDocument;
            this.headerData = headerData;
            this.helpers = helpers;
        }

        /// <summary>
        /// Runs the same four steps as the unstructured build, in the same order, with the
        /// remaining header sections placed between them.
        /// </summary>
        public void BuildForStructuredDocument()
        {
            this.BuildRealmHeader();
            this.BuildRecordTarget(); // aka Subject
            this.BuildAuthors();
            this.BuildDataEnterers();
            this.BuildInformants();
            this.BuildNonProviderInformats();
            this.BuildCustodian();
            this.BuildInformationRecipients();
            this.BuildLegalAuthenticator();
            this.BuildAuthenticators();
            this.BuildParticipants();
            this.BuildInFulfillmentOfs();
            this.BuildDocumentOfs();
        }

        public void BuildForUnstructuredDocument()
        {
            this.BuildRealmHeader();
            this.BuildRecordTarget(); // aka Subject
            this.BuildAuthors();
            this.BuildCustodian();
        }

        #region Private Methods
        /// <summary>
        /// Copies the document-level fields: realm, type id, template ids, document id, code,
        /// title, effective time, confidentiality and language. TypeId, Code, ConfidentialityCode
        /// and OrganizationData are all dereferenced here, so each must be set before this runs;
        /// the effective time is formatted by the date helper using the organization's time zone
        /// offset.
        /// </summary>
        private void BuildRealmHeader()
        {
            this.clinicalDocument.realmCode = new CS[] {
                new CS() {
                    code = this.headerData.RealmCode
                }
            };

            this.clinicalDocument.typeId = new POCD_MT000040InfrastructureRoottypeId() {
                root = this.headerData.TypeId.Root,
                extension = this.headerData.TypeId.Extension
            };

            // Template ids arrive as a list and are turned into an array, while the single
            // document id goes through the single-value form of the same helper.
            this.clinicalDocument.templateId = this.helpers.Identifier.CreateIdentifier(this.headerData.TemplateIds).ToArray();
            this.clinicalDocument.id = this.helpers.Identifier.CreateIdentifier(this.headerData.Id);

            this.clinicalDocument.code = new CE() {
                code = this.headerData.Code.Code,
                displayName = this.headerData.Code.DisplayName,
                codeSystem = this.headerData.Code.CodeSystem,
                codeSystemName = this.headerData.Code.CodeSystemName
            };

            this.clinicalDocument.title = new ST() {
                Text = new string[] { this.headerData.Title }
            };

            this.clinicalDocument.effectiveTime = new TS() {
                value = this.helpers.DateTime.FormatDateWithTimezoneOffset(this.headerData.EffectiveTime, this.headerData.OrganizationData.TimeZoneOffset)
            };

            this.clinicalDocument.confidentialityCode = new CE() {
                code = this.headerData.ConfidentialityCode.Code,
                displayName = this.headerData.ConfidentialityCode.DisplayName,
                codeSystem = this.headerData.ConfidentialityCode.CodeSystem,
                codeSystemName = this.headerData.ConfidentialityCode.CodeSystemName
            };

            this.clinicalDocument.languageCode = new CS() {
                code = this.headerData.LanguageCode
            };
        }

        /// <summary>
        /// Produces exactly one record target, whose patient role is built from both the patient
        /// data and the organization data.
        /// </summary>
        private void BuildRecordTarget()
        {
            this.clinicalDocument.recordTarget = new POCD_MT000040RecordTarget[] {
                new POCD_MT000040RecordTarget() {
                    patientRole = this.helpers.Patient.CreatePatientRole(this.headerData.PatientData, this.headerData.OrganizationData)
                }
            };
        }

        /// <summary>
        /// The author array is assigned even when it is empty, which happens when no author has a
        /// name entry.
        /// </summary>
        private void BuildAuthors()
        {
            var authors = new List<POCD_MT000040Author>();
            foreach (var author in this.headerData.Authors)
            {
                //only need to process the author if the author contains all required data
                if (author.Name.Any())
                {
                    var assgnedAuthor = new POCD_MT000040Person() {
                        name = this.helpers.Name.CreateNames(author.Name).ToArray()
                    };

                    var representedOrganizaton = new POCD_MT000040Organization();
                    // The author is added to the list before its assignedAuthor is filled in;
                    // because the list holds the reference, the later assignment still ends up in
                    // the output.
                    var entity = new POCD_MT000040Author();
                    authors.Add(entity);

                    // Each kept author gets exactly one id, all of its addresses, telecoms
                    // combined from phone numbers and email addresses, the person built above as
                    // Item, and a new empty represented organization.
                    entity.assignedAuthor = new POCD_MT000040AssignedAuthor() {
                        id = new List<II>() { this.helpers.Identifier.CreateIdentifier(author.Id) }.ToArray(),
                        addr = this.helpers.Address.CreateAD(author.Address).ToArray(),
                        telecom = this.helpers.Telecom.CreateTelecom(author.PhoneNumbers, author.EmailAddresses).ToArray(),
                        Item = assgnedAuthor,
                        representedOrganization = representedOrganizaton
                    };
                }
            }

            this.clinicalDocument.author = authors.ToArray();
        }

        private void BuildCustodian()
        {
            // Without organization data no custodian is written, and the document's custodian
            // keeps whatever value it already had.
            if (this.headerData.OrganizationData == null) return;

            // The custodian organization's id list is derived from the customer number, its
            // address is passed whole to CreateAD, and only the first telecom made from the phone
            // numbers is kept, or the default when there is none.
            var entity = new POCD_MT000040Custodian() {
                assignedCustodian = new POCD_MT000040AssignedCustodian() {
                    representedCustodianOrganization = new POCD_MT000040CustodianOrganization() {
                        id = this.helpers.Identifier.CreateIdentifier(this.helpers.Identifier.CreateIdWithCustomerNumberAslist(this.headerData.OrganizationData.CustomerNumber)).ToArray(),
                        name = new ON() { Text = new string[] { this.headerData.OrganizationData.Name } },
                        addr = this.helpers.Address.CreateAD(this.headerData.OrganizationData.Address),
                        telecom = this.helpers.Telecom.CreateTEL(this.headerData.OrganizationData.PhoneNumbers).FirstOrDefault()
                    }
                }
            };

            this.clinicalDocument.custodian = entity;
        }


        private void BuildDataEnterers()
        {
            // this could be considered optional
        }

        private void BuildInformants()
        {
            // this could be considered optional
        }

        private void BuildNonProviderInformats()
        {
            // this could be considered optional
        }

        private void BuildInformationRecipients()
        {
            // this could be considered optional
        }

        private void BuildLegalAuthenticator()
        {
            // this could be considered optional
        }

        private void BuildAuthenticators()
        {
            // this could be considered optional
        }

        private void BuildParticipants()
        {
            // this could be considered optional
        }

        private void BuildInFulfillmentOfs()
        {
            // this could be considered optional
        }

        private void BuildDocumentOfs()
        {
            // this could be considered optional
        }
        #endregion Private Methods
    }
}
