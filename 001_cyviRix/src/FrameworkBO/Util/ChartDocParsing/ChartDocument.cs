/*
 * Loads chart XML, settles its document type, and hands all data extraction to a type-specific
 * parser built with a field-mapping XML. Each constructor parses the XML first, then fixes the
 * type, then builds the parser, which needs the loaded document both for custom-mapping XPath
 * checks and as its input. The mapping comes from a matching ListRuleMeasure record when one
 * qualifies, and otherwise from the configuration for the type. The public getters forward to that
 * parser.
 */
using System;

using System.Collections.Generic;
using System.Xml;
using Neo.Core;
using cyviRix.Framework;
using cyviRix.Framework.Exceptions;
using Framework.Activation;
using FrameworkBO.Util.Cat1Config;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class ChartDocument : IChartDocument
	{
		protected XmlDocument _document;
		protected IChartDocumentParser _parser;
		private XmlNamespaceManager _myNamespaceManager;

		// controls how we will try to parse the contents of this document
		protected XMLChartDocumentType _myDocumentType = XMLChartDocumentType.UNKNOWN;

		/// <summary>
		/// Both C32_CCD and CCD produce a CCD object, whose fixed CCD type then selects the C32
		/// parser. Any other detected type, such as CCR or UNKNOWN, returns null, so callers must
		/// check the result.
		/// </summary>
		public static IChartDocument LoadChartDocument(ObjectContext oc, string documentContents)
		{
			// Determine type of document
			XMLChartDocumentType docType
				= ClinicalDocumentType.DetermineDocumentTypeFromXml(documentContents);

			IChartDocument chart = null;
			switch (docType)
			{
				case XMLChartDocumentType.C32_CCD:
				case XMLChartDocumentType.CCD:
					chart = new CCD(oc, documentContents);
					break;
				case XMLChartDocumentType.CCDA_CCD:
					chart = new CCDA_CCD(oc, documentContents);
					break;
				case XMLChartDocumentType.QRDA:
					chart = new QRDA(oc, documentContents);
					break;
				case XMLChartDocumentType.USCDI_CCD:
					chart = new USCDI_CCD(oc, documentContents);
					break;
			}
			return chart;
		}

		/// <summary>
		/// Built lazily on first use, after _document is loaded. Parser and qualifier XPaths must
		/// therefore write the document's default-namespace elements with the df: prefix.
		/// </summary>
		protected XmlNamespaceManager MyNamespaceManager
		{
			get
			{
				if (_myNamespaceManager == null)
				{
					// Create a namespace manager with a "df" prefix for the document's default namespace
					_myNamespaceManager = new XmlNamespaceManager(_document.NameTable);
					_myNamespaceManager.AddNamespace("df", _document.DocumentElement.NamespaceURI);
				}

				return _myNamespaceManager;
			}
		}

		public ChartDocument(ObjectContext oc, string docContents)
		{
			// Loading must come before InitializeDocumentParser, which queries _document through
			// MyNamespaceManager while looking for a custom field mapping.
			_document = LoadDocumentXml(docContents);

			_myDocumentType = ClinicalDocumentType
				.DetermineDocumentTypeFromXml(docContents);

			InitializeDocumentParser(oc);
		}

		public ChartDocument(
			ObjectContext oc,
			string docContents,
			XMLChartDocumentType docType)
		{
			_document = LoadDocumentXml(docContents);
			// UNKNOWN or NONE carries no real type, so the content is inspected instead.
			if (docType == XMLChartDocumentType.UNKNOWN ||
				docType == XMLChartDocumentType.NONE)
			{
				_myDocumentType = ClinicalDocumentType
					.DetermineDocumentTypeFromXml(docContents);
			}
			else
			{
				_myDocumentType = docType;
			}

			InitializeDocumentParser(oc);
		}

		protected void InitializeDocumentParser(ObjectContext oc)
		{
			XmlDocument fieldMapping = new XmlDocument();

			// QRDA shares the CCDA parser and C32_CCD shares the CCD parser, each with the mapping
			// for its own type. For CCR, UNKNOWN, CAREPLAN, SCAN and any unlisted type, _parser
			// stays null, so the Get* methods below must not be called for them.
			switch (_myDocumentType)
			{
				case XMLChartDocumentType.C32_CCD:
				case XMLChartDocumentType.CCD:
					fieldMapping = GetCompleteChartFieldMapping(oc, _myDocumentType);
					// The parser class is named by an assembly-qualified string, so renaming or
					// moving that class means updating this text too.
					_parser = (IChartDocumentParser)TypeResolver
						.CreateInstance("FrameworkBO.Util.ChartDocParsing.C32_CCD_Parser, FrameworkBO", fieldMapping, _document);
					break;
				case XMLChartDocumentType.CCDA_CCD:
				case XMLChartDocumentType.QRDA:
					fieldMapping = GetCompleteChartFieldMapping(oc, _myDocumentType);
					_parser = (IChartDocumentParser)TypeResolver
						.CreateInstance("FrameworkBO.Util.ChartDocParsing.CCDA_CCD_Parser, FrameworkBO", fieldMapping, _document);
					break;
				case XMLChartDocumentType.USCDI_CCD:
					fieldMapping = GetCompleteChartFieldMapping(oc, _myDocumentType);
					_parser = (IChartDocumentParser)TypeResolver
						.CreateInstance("FrameworkBO.Util.ChartDocParsing.USCDI_CCD_Parser, FrameworkBO", fieldMapping, _document);
					break;
				case XMLChartDocumentType.CCR:
				case XMLChartDocumentType.UNKNOWN:
				case XMLChartDocumentType.CAREPLAN:
				case XMLChartDocumentType.SCAN:
					break;
			}
		}

		protected static XmlDocument LoadDocumentXml(string docContents)
		{
			XmlDocument doc = new XmlDocument();
			// Any load failure is rethrown as a general exception that keeps the XML error as its
			// inner exception.
			try
			{
				doc = new XmlDocument();
				doc.LoadXml(docContents);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to parse document. XML may be invalid.", ex);
			}
			return doc;
		}

		/// <summary>
		/// A custom mapping from FindCustomFieldMapping wins. Otherwise the mapping text is read
		/// from the configuration for this type's id. An empty mapping, or mapping XML that fails
		/// to load, raises DeveloperException naming the type id.
		/// </summary>
		public XmlDocument GetCompleteChartFieldMapping(ObjectContext objectContext,
			XMLChartDocumentType docType)
		{
			XmlDocument returnDoc = new XmlDocument();
			if (FindCustomFieldMapping(objectContext, docType, ref returnDoc))
			{
				return returnDoc;
			}

			Guid dtId = ClinicalDocumentType.ToDocumentTypeId(docType);
			Cat1DocumentConfigurationLookup lookup = new Cat1DocumentConfigurationLookup();
			Cat1DocumentConfiguration conf = lookup.Lookup(objectContext, dtId);
			string fieldMapping = conf.Cat1CompleteChartFieldMapping;

			if (string.IsNullOrEmpty(fieldMapping))
			{
				throw new DeveloperException("Cannot find Complete Chart Field Mapping in ListRuleMeasure for " + dtId);
			}

			try
			{
				returnDoc.LoadXml(fieldMapping);
			}
			catch (Exception ex)
			{
				throw new DeveloperException("Unable to Complete Chart Field Mapping in ListRuleMeasure for " + dtId + ". XML may be invalid.", ex);
			}
			return returnDoc;
		}

		/// <summary>
		/// Check all records in ListRuleMeasure for Complete Chart Mapping Field Mappings that match
		/// the current document type and contain matching keys.
		/// If we find one, use it instead of the default for this document.
		/// </summary>
		protected bool FindCustomFieldMapping(ObjectContext oc,
			XMLChartDocumentType docType,
			ref XmlDocument returnDoc)
		{
			// Only these types look for a custom mapping. CCD, QRDA and the other types go
			// straight to the default mapping.
			if (docType != XMLChartDocumentType.CCDA_CCD &&
				docType != XMLChartDocumentType.NONE &&
				docType != XMLChartDocumentType.C32_CCD &&
				docType != XMLChartDocumentType.USCDI_CCD)
			{
				return false;
			}

			// Reads records that are not inactive. Each record's CustomMatchingQualifier is an
			// XPath evaluated against this chart.
			IEntityObjectList<ListRuleMeasure> listRuleMeasures
				= new ListRuleMeasureFactory(oc).Find(
					"CustomMatchingQualifier != {0} and Cat1_CompleteChartFieldMapping != {0} and Inactive = {1}",
					null, false);
			// The first record whose qualifier selects a node wins, so record order decides
			// between several matches. An invalid XPath or unloadable mapping is caught, and that
			// record is skipped.
			foreach (ListRuleMeasure lrm in listRuleMeasures)
			{
				try
				{
					XmlNode node = _document.SelectSingleNode(lrm.CustomMatchingQualifier,
						MyNamespaceManager);
					if (node != null && lrm.Cat1_CompleteChartFieldMapping != null)
					{
						returnDoc.LoadXml(lrm.Cat1_CompleteChartFieldMapping);
						return true;
					}
				}
				catch
				{
					// no matching xpath, skip silently
				}
			}
			return false;
		}

		/// <summary>
		/// Extraction relies on the parser chosen in InitializeDocumentParser.
		/// </summary>
		public ChartDocument_DocumentInformation GetDocumentInformation(ObjectContext oc)
		{
			return _parser.GetDocumentInformation(oc);
		}

		public ChartDocument_BasicDemographics GetBasicDemographics(ObjectContext oc)
		{
			return _parser.GetBasicDemographics(oc);
		}

		public List<ChartDocument_Medication> GetMedicationList(ObjectContext oc)
		{
			return _parser.GetMedicationList(oc);
		}

		public List<ChartDocument_MedicationAllergy> GetMedicationAllergyList(ObjectContext oc)
		{
			return _parser.GetMedicationAllergyList(oc);
		}

		public List<ChartDocument_Problem> GetProblemList(ObjectContext oc)
		{
			return _parser.GetProblemList(oc);
		}
	}
}
