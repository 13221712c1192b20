/*
 * Declares a content source that loads data for a root object Guid from an object context, with
 * field requests, data and parameters. It can hand its content back through Save as a string. One
 * Load overload writes through a supplied XmlTextWriter under a prefix, and another also takes
 * sub-objects. Sources are IDisposable, and they also navigate from a root object to related
 * Guids.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.FrameworkBO.Util.ChartAccess;
using Neo.Core;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using cyviRix.FrameworkBO.Util;


namespace FrameworkBO.Util.DataFormatters;

public interface IContentSource : IContentSourceNavigator, IDisposable
{
	void Load(ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters);

	void Load(ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters, IEnumerable<GenericBusinessObject> subObjects );

	void Load(XmlTextWriter writer, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters);

	string Save();

	bool RunAsynchronously { get; }
	bool UseContextObjects { get; set; }
	RPNOptions RPNOptions { get; set; }
	TemplateParameters TemplateParameters { get; set; }
		
	Guid VisitAssessmentFormUid { get; set; }
}

public interface IContentSourceNavigator
{
	/// <summary>
	/// Returns the Guids reached from the given root object and Uid by the query specification,
	/// taking restricted patient information into account.
	/// </summary>
	List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo);

	bool AnyItemsRestricted { get; }
}
