using System.Xml;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// A newly created Norsavia mailbox, read from its settings XML (DataExchangeSettings: Mailbox, UserName,
    /// Password, ...): the mailbox name is the client id.
    /// </summary>
    public class NorsaviaNewMailboxInformation
    {
        public NorsaviaNewMailboxInformation(string settings)
        {
            var document = new XmlDocument();
            document.LoadXml(settings);
            ClientID = document.DocumentElement.SelectSingleNode("Mailbox")?.InnerText;
            Username = document.DocumentElement.SelectSingleNode("UserName")?.InnerText;
            Password = document.DocumentElement.SelectSingleNode("Password")?.InnerText;
        }

        public string ClientID { get; }
        public string Username { get; }
        public string Password { get; }
    }
}
