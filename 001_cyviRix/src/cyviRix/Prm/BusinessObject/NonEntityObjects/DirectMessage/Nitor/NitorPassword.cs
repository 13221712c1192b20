// Stand-in: the Direct messaging partner's stored sender password is kept hidden by the product; the project writes no
// decoder for it, so decoding always refuses.
using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage.Nitor
{
    /// <summary>The Direct messaging partner's stored sender password: it is not decoded here.</summary>
    public static class NitorPassword
    {
        /// <summary>Refuses: no decoder of the hidden password is written.</summary>
        public static string DecodePassword(string encodedPassword)
        {
            throw new NotSupportedException("NitorPassword.DecodePassword: the stored Direct sender password is not decoded here.");
        }
    }
}
