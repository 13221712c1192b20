/*
 * Collects error messages and a count of generated rows while HTML is built; success means no
 * errors were recorded, so a new instance starts out successful.
 */
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcHtmlGenerationDetails
    {
        public bool IsSuccess => Errors.Count == 0;

        #region Public Properties
        public IList<string> Errors = new List<string>();

        public int GeneratedRowCount => _generatedRowCount;
        #endregion

        #region Public Functions
        public void IncrementGeneratedRowCount() => _generatedRowCount++;

        private int _generatedRowCount;
        #endregion
    }
}
