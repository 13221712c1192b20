/*
 * Wraps a service acknowledgement and its returned data. HasError is true whenever the
 * acknowledgement type is anything but S, and reading it before PESRespAck is set throws.
 */
using FrameworkBO.D1_PESService;
using TYPE = FrameworkBO.D1_PESService.ACKTYPE;

namespace FrameworkBO.Util.DiagnosisOne
{
    public class PESResponse
    {
        #region PESResponse values/properties

        private d1_ack pesAck;
        private object [] pesRespData;

        #endregion

        #region getters/setters

        public d1_ack PESRespAck
        {
            get { return this.pesAck; }
            set { this.pesAck = value; }
        }

        public bool HasError
        {
            get { return this.pesAck.TYPE != TYPE.S; }
        }

        public object[] PESRespData
        {
            get { return this.pesRespData; }
            set { this.pesRespData = value; }
        }
        #endregion
    }
}
