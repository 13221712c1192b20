namespace FrameworkBO.PledgeRegistration
{
    /// <summary>
    /// Constants of the card processor's consent (pledge) registration: who a consent receipt is for.
    /// </summary>
    public static class PledgeConstants
    {
        public enum PayerTypes
        {
            SINGLE_MERCHANT = 1,
            SINGLE_CUSTOMER = 2,
            DUAL = 3,
        }
    }
}
