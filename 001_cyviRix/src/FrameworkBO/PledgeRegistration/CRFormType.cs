namespace FrameworkBO.PledgeRegistration
{
    /// <summary>
    /// Forms the card processor generates for a recurring consent receipt.
    /// </summary>
    public enum CRFormType
    {
        Email_ConsentAgreement = 1,
    }
}
