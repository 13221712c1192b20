/*
 * Result of a coupon download: an availability flag and three non-nullable Guids that default to
 * Guid.Empty.
 */
using System;

namespace AppService.Core.Models.RxCoupon
{
    public class RxCouponDownloadResponseDto
    {
        public Guid ConnectiveRxVisitEduFormUid { get; set; }
        public bool IsAvailable { get; set; }
        public Guid RelVisitMedicationUid { get; set; }
        public Guid VisitEduFormUid { get; set; }
    }
}
