using System;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// Header facts of a chart document (id, title, effective time); setting the effective time text also sets
    /// EffectiveDate through CDUtil.SetDateIfValid.
    /// </summary>
    public class ChartDocument_DocumentInformation
    {
        private string _effectiveDateString = "";
        private DateTime? _effectiveDate;

        public string ID { get; set; } = "";
        public string Title { get; set; } = "";
        public string AuthorName { get; set; } = "";
        public string OrganizationName { get; set; } = "";
        public DateTime? EffectiveDate { get { return _effectiveDate; } set { _effectiveDate = value; } }
        public string EffectiveDateString { get { return _effectiveDateString; } set { _effectiveDateString = value; CDUtil.SetDateIfValid(value, ref _effectiveDate); } }
    }
}
