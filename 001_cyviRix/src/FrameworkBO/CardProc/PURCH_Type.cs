using System.Xml.Serialization;

namespace FrameworkBO.CardProc
{
    #region Enums

    [System.CodeDom.Compiler.GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name = "PURCH_Type", Namespace = "http://schemas.datacontract.org/2004/07/EP.Enterprise.API")]
    public enum PURCH_Type : int
    {
        [System.Runtime.Serialization.EnumMember]
        notSet = 0,
        [System.Runtime.Serialization.EnumMember]
        CPSwipe = 1,
        [System.Runtime.Serialization.EnumMember]
        ManKey = 2,
        [System.Runtime.Serialization.EnumMember]
        CPSwipeFBTrack1 = 3,
        [System.Runtime.Serialization.EnumMember]
        CPSwipeFBTrack2 = 4,
        [System.Runtime.Serialization.EnumMember]
        EMVchip = 5,
        [System.Runtime.Serialization.EnumMember]
        EMVCtls = 6,
    }
    #endregion


}
