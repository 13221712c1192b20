/*
 * Holds a username, password, callback URL and client id as four settable strings.
 */
using System;

namespace cyviRix.FrameworkBO.InteliChart
{
    public class InteliChartCredentialsDto
    {
        public String Username { get; set; }
        public String Password { get; set; }
        public String CallbackUrl { get; set; }
        public String ClientId { get; set; }
    }
}
