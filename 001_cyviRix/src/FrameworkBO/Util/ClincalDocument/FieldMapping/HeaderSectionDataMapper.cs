/*
 * Builds the header portion of a clinical document from the hint header passed at construction.
 * MapData copies the title and template ids, then builds organization, patient and author data in
 * that order. The order matters because the patient identifier is built from the organization's
 * CustomerNumber. Patient and author records come from the shared IDataMappers, while organization
 * data comes from a mapper created in MapData.
 */
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.Hint.CcdHint;
using FrameworkBO.Util.ClincalDocument.Interface;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Util.ClincalDocument.FieldMapping
{
	public class HeaderSectionDataMapper : ISectionDataMapper
	{
		/// <summary>
		/// Supplies the practice settings, patient uid and author list that the private builders
		/// read on every MapData call.
		/// </summary>
		private readonly CcdHintHeader ccdHintHead;
		private readonly IBuilderHelpers helpers;
		private readonly IDataMappers mappers;


		public HeaderSectionDataMapper(IDataMappers mappers, IBuilderHelpers helpers, CcdHintHeader ccdHintHead)
		{
			this.ccdHintHead =  ccdHintHead;
			this.helpers = helpers;
			this.mappers = mappers;
		}

		/// <summary>
		/// An empty or null title leaves Title at its default, and null templateIds adds nothing.
		/// Organization data is built first so CreatePatientData can read its CustomerNumber.
		/// </summary>
		public ClinicalDocumentData MapData(ObjectContext objectContext, IList<IdentifierDataType> templateIds, string title)
		{

			var clinicalDocumentHeaderData = new ClinicalDocumentHeaderData();
			if (!string.IsNullOrEmpty(title))
			{
				clinicalDocumentHeaderData.Title = title;
			}
			if (templateIds != null)
			{
				foreach (var templateId in templateIds)
				{
					clinicalDocumentHeaderData.TemplateIds.Add(templateId);
				}
			}
			// A new OrganizationDataMapper is built on each call instead of using
			// mappers.Organization.
			var organizationMapper = new OrganizationDataMapper(helpers);
			clinicalDocumentHeaderData.OrganizationData = organizationMapper.CreateOrganizationData(objectContext, ccdHintHead.PracticeSettings);
			clinicalDocumentHeaderData.PatientData = CreatePatientData(objectContext, clinicalDocumentHeaderData.OrganizationData);
			clinicalDocumentHeaderData.Authors = CreateAuthorData(objectContext);

			return clinicalDocumentHeaderData;
		}


		private PatientData CreatePatientData(ObjectContext objectContext, OrganizationData organizationData)
		{

			// An empty uid yields null PatientData with no lookup. A non-empty uid that is not
			// GUID text makes Guid.Parse throw FormatException.
			if (string.IsNullOrEmpty(ccdHintHead.Patient.Uid))
			{
				return null;
			}
			var patientUid = Guid.Parse(ccdHintHead.Patient.Uid);
			return this.mappers.Patient.CreatePatientData(objectContext, patientUid, organizationData.CustomerNumber);

		}

		private List<AuthorData> CreateAuthorData(ObjectContext objectContext)
		{
			var authorData = new List<AuthorData>();
			// The result is never null: no authors gives an empty list. Null results from the
			// provider mapper are dropped, and the order of ccdHintHead.Author is kept.
			if (!ccdHintHead.Author.Any())
			{
				return authorData;
			}

			foreach (var provider in ccdHintHead.Author)
			{
				var teamMemberData = this.mappers.Provider.CreateAuthorData(objectContext, provider);
				if (teamMemberData != null)
				{
					authorData.Add(teamMemberData);
				}
			}
			return authorData;
		}
	}
}
