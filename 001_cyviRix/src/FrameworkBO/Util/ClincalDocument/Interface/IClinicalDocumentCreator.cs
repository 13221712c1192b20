using System.CodeDom.Compiler;
using Neo.Core;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Interface;

public interface IClinicalDocumentCreator
{
    /// <summary>
    /// Builds a CDA document from the data reachable through the given object context; the title is
    /// passed in by the caller rather than derived here.
    /// </summary>
    POCD_MT000040ClinicalDocument CreateDocument(ObjectContext objectContext, string title);

    /// <summary>
    /// Serializa el documento clínico a una cadena XML.
    /// </summary>
    /// <param name="clinicalDocument">Objeto que representa el documento clínico.</param>
    /// <returns>Cadena XML que representa el documento clínico serializado.</returns>
    string Serialize(POCD_MT000040ClinicalDocument clinicalDocument);
}
