using System;

namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    /// <summary>
    /// Which eMedix account to use: claims or statements, and the key its settings are read for.
    /// </summary>
    public class EmedixTransactionPortalConnectionMode
    {
        public EmedixTransactionPortalConnectionModeTypeEnum Type { get; set; }

        public Guid Uid { get; set; }
    }
}
