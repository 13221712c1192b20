/*
 * Declares a mapper that turns an object context, template identifiers and a title into clinical
 * document data.
 */
using System.Collections.Generic;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using Neo.Core;

namespace FrameworkBO.Util.ClincalDocument.Interface;

public interface ISectionDataMapper
{
	ClinicalDocumentData MapData(ObjectContext objectContext, IList<IdentifierDataType> templateIds, string title);
}
