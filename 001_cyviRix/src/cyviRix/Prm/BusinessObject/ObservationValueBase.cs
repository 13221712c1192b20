using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>Holds the column named like the entity (ObservationValue.ObservationValue), which C# allows only in a base class.</summary>
    public abstract class ObservationValueBase : EntityObject
    {
        public string ObservationValue { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
