using FrameworkBO.Util.ClincalDocument.Support;

namespace FrameworkBO.Util.ClincalDocument.Interface;

/// <summary>
/// One set of the CDA helpers; the patient helper builds on the others.
/// </summary>
public class BuilderHelpers : IBuilderHelpers
{
    public BuilderHelpers()
    {
        Identifier = new IdentifierHelper();
        DateTime = new DateTimeUtil();
        Address = new AddressHelper();
        Telecom = new TelecomHelper();
        Name = new NameHelper();
        Patient = new PatientHelper(Identifier, DateTime, Address, Telecom, Name);
    }

    public IdentifierHelper Identifier { get; }
    public DateTimeUtil DateTime { get; }
    public AddressHelper Address { get; }
    public TelecomHelper Telecom { get; }
    public NameHelper Name { get; }
    public PatientHelper Patient { get; }
}
