namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// What a server reports about itself when it registers: customer, licence, database and server.
    /// </summary>
    public class RegistrationInfoDto
    {
        public string CustomerName { get; set; }
        public string CustomerNumber { get; set; }
        public bool IsTestLicense { get; set; }
        public string DatabaseName { get; set; }
        public string ServerName { get; set; }
        public string PracticeState { get; set; }
        public bool IsJobEngineRunning { get; set; }
    }
}
