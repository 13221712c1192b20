namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public enum ChartUpdateAction
    {
        /// <summary>
        /// The numbers are fixed codes (2 and 3) and must not be renumbered.
        /// </summary>
        Accept = 2,
        Reject = 3
    }
}
