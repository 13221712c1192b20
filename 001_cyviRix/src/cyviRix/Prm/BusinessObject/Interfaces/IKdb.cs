using System;
using System.Xml;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A knowledge-base row whose display is overridden per clinic center and per provider.</summary>
    public interface IKdb
    {
        IKdbOverride GetProviderKdbHide(Guid providerUid, bool create);
        IKdbOverride GetClinicCenterKdbHide(Guid clinicCenterUid, bool create);
    }

    /// <summary>One override of a knowledge-base row: its attributes sit on the element.</summary>
    public interface IKdbOverride
    {
        XmlElement Element { get; }
    }

    /// <summary>A property type holding the overrides of a knowledge-base row.</summary>
    public interface IKdbOverrideParent
    {
    }
}
