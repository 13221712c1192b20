/*
 * CreateDocument takes no input, so it builds from what the implementer already holds, such as
 * data mapped by MapDocumentData.
 */
using Neo.Core;
using Surescripts.CdaR2;
using FrameworkBO.Util.ClincalDocument.DocumentData;

namespace FrameworkBO.Util.ClincalDocument.Interface;

public interface IClinicalDocumentDirector
{
    void MapDocumentData(ObjectContext objectContext, string title);

    POCD_MT000040ClinicalDocument CreateDocument();
}
