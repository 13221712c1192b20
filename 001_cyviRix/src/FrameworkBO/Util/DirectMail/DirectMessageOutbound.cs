using FrameworkBO.Util.DirectMail.Nitor;

namespace FrameworkBO.Util.DirectMail
{
    /// <summary>
    /// The Direct message sender the container hands out for IDirectMessageOutbound: the product's Direct
    /// partner (Nitor) over the outbound base.
    /// </summary>
    public class DirectMessageOutbound : NitorDirectMessageOutbound, IDirectMessageOutbound
    {
    }
}
