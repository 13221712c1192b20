namespace cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO
{
    /// <summary>
    /// Carries a report body and its ID; both start as null.
    /// </summary>
    public class ReportDTO
    {
        #region PROPERTY
        /// <summary>
        /// Gets or Sets body
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Gets or Sets report ID
        /// </summary>
        public string ReportID { get; set; }

        #endregion PROPERTY
    }
}
