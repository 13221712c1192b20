using cyviRix.FrameworkBO.Services.NCPDP;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// A pharmacy's 0B reference that carries the CTP prefix reads as type CTP with the prefix taken off the number.
    /// </summary>
    public class ReferenceTypeMappingTests
    {
        [Fact]
        public void ZeroBWithTheCtpPrefixBecomesCtpAndTheNumberLosesThePrefix()
        {
            string type = "0B";
            string number = "CTP12345";

            eRxNCPDPUtil.MapReferenceType(ref type, ref number);

            Assert.Equal("CTP", type);
            Assert.Equal("12345", number);
        }
    }
}
