/*
 * Portal return types numbered implicitly from 0 in declaration order. Inserting a member
 * renumbers every member after it, which changes any value stored as a number.
 */
namespace cyviRix.FrameworkBO.Services.Financials.Models
{
    public enum TransactionPortalReturnTypeEnum
    {
        All
        , ALL
        , AFR
        , AUR
        , CA
        , CR
        , EC
        , PFR
        , RE
        , RPT00
        , RPT11
        , RPTCA
        , RPTRC
        , RPTRD
        , RPTRG
        , RPTRS
        , RPTSR
        , RR
        , SEND
        , SR
        , TA1
        , TACK
        , XS
        , _277
        , _835
        , _997
        , _999
        // The file types the clearinghouse's FTP transport returns.
        , Ftp835_A
        , Ftp835_B
        , Ftp835_C
        , Ftp835_D
        , Ftp835_E
        , Ftp835_F
        , Ftp835_G
        , Ftp835_H
        , Ftp835_I
        , Ftp835_J
        , Ftp999CmbCIAcknowledgment
        , Ftp999Payer
        , FtpAckNakEdiStarAcknowledgement
        , FtpAckResponseEdiStarAcknowledgmentWithModifications
        , FtpAckSubmResponseAck999Response
        , FtpMisTypeTranslationNakRejectionReport
        , FtpRejectNakAcknowledgmentReport
        , FtpRejectedClaimNak999
        , FtpRejectedClaimNakReport
        , FtpResponseAck999
        , Result_Code
    }
}
