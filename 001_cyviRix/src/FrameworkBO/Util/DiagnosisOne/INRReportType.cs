namespace FrameworkBO.Util.DiagnosisOne;

/// <summary>
/// Para pFacility
/// INR Anticoag\"Notification to PCP Testing Facility cleared for testing\" ProviderReport
/// INR Anticoag\"Notification to PCP Ordering Visit Complete\"                       OrderReport
/// </summary>
public enum INRReportType { ProviderReport = 0, OrderReport = 1 }
