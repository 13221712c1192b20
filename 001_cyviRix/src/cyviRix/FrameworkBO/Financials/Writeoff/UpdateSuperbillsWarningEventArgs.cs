/*
 * A warning event argument that carries an external id along with the warning type and text, which
 * are passed to the base class.
 */
using cyviRix.Framework.Events;

namespace cyviRix.FrameworkBO.Financials.Writeoff
{
    public class UpdateSuperbillsWarningEventArgs : WarningEventArgs
    {
        private readonly string _externalId;

        public UpdateSuperbillsWarningEventArgs(string externalId, string warningType, string warning)
            : base(warningType, warning)
        {
            _externalId = externalId;
        }

        public string ExternalId
        {
            get { return _externalId; }
        }
    }
}
