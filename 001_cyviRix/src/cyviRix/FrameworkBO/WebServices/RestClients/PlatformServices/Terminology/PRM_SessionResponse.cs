using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology
{
    /// <summary>A new terminology session: its token and the address the user's browser opens it at.</summary>
    public class PRM_SessionResponse
    {
        /// <summary>The first service version that honours HccDefaultDisplay on a session request.</summary>
        public static readonly Version Version_1_7 = new Version(1, 7);

        public Guid SessionToken { get; set; }
        public string SessionUrl { get; set; }
    }
}
