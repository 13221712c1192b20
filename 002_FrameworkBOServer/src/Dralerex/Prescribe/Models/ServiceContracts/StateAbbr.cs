namespace Dralerex.Prescribe.Models.ServiceContracts
{
    /// <summary>
    /// US state, district and territory postal abbreviations.
    /// </summary>
    public enum StateAbbr
    {
        AL, AK, AZ, AR, CA, CO, CT, DE, DC, FL, GA, HI, ID, IL, IN, IA, KS, KY, LA, ME, MD, MA, MI, MN, MS, MO, MT, NE, NV, NH, NJ, NM,
        NY, NC, ND, OH, OK, OR, PA, RI, SC, SD, TN, TX, UT, VT, VA, WA, WV, WI, WY, AS, GU, MP, PR, VI, UM, AA, AE, AP
    }
}
