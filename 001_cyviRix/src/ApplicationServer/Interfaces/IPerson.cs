using System;
using System.Runtime.Serialization;

namespace ApplicationServer.Interfaces
{
    /// <summary>A chat room member (user or peer chat server) as the chat server and its clients pass it.</summary>
    [DataContract]
    public class IPerson
    {
        [DataMember] public Guid userUid { get; set; }
        [DataMember] public string name { get; set; }
        [DataMember] public string status { get; set; }
        [DataMember] public string address { get; set; }
    }
}
