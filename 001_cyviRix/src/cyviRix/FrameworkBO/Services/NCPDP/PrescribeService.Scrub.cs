using FrameworkBO.Util.NCPDP;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService
    {
        /// <summary>
        /// The value as written into a SCRIPT message: "" for null, "True"/"False" for bools,
        /// otherwise its text with whitespace runs compacted (ePrescribeUtil.Scrub).
        /// </summary>
        public string Scrub(object obj)
        {
            return ePrescribeUtil.Scrub(obj);
        }
    }
}
