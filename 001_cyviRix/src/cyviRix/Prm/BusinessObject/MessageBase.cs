using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The Complete column of a message: a message also has the method Complete(userUid) its callers use, and C#
    /// lets a method and a property share one name only across a base class and its subclass.
    /// </summary>
    public class MessageBase : EntityObject
    {
        public bool Complete { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
