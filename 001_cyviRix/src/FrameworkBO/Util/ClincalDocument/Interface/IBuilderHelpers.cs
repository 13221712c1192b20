using FrameworkBO.Util.ClincalDocument.Support;

namespace FrameworkBO.Util.ClincalDocument.Interface;

/// <summary>
/// The helpers the mappers and builders share to turn document data into CDA parts.
/// </summary>
public interface IBuilderHelpers
{
    IdentifierHelper Identifier { get; }
    DateTimeUtil DateTime { get; }
    AddressHelper Address { get; }
    TelecomHelper Telecom { get; }
    NameHelper Name { get; }
    PatientHelper Patient { get; }
}
