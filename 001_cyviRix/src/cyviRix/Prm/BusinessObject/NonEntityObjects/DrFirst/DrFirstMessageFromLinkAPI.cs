using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst.LinkAPI;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst
{
    /// <summary>Reads the DrFirst message with a body of type T out of a link interface reply.</summary>
    public static class DrFirstMessageFromLinkAPI<T> where T : class
    {
        /// <summary>Null when there is no reply or it carries no message.</summary>
        public static DrFirstMessage<T> MapToDrFirstMessage(WebResponse response)
        {
            if (string.IsNullOrEmpty(response?.Message))
            {
                return null;
            }

            return response.Message.FromXmlString<DrFirstMessage<T>>();
        }
    }
}
