/*
 * Event data carrying one StatusEnum value, set through the internal constructor by code in this
 * assembly and read-only afterwards.
 */
using System;
using AppService.Core.Models.Surescripts;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    public class RepresentativeFormularyServiceEventArgs : System.EventArgs
    {
        private StatusEnum _status;
        internal RepresentativeFormularyServiceEventArgs(StatusEnum status)
        {
            _status = status;
        }
        public StatusEnum Status { get { return _status; } }
    }
}
