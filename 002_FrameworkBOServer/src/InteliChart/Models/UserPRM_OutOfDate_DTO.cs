/*
 * A flat row of a user's identity (names, external id) with person and user-record last-modified
 * dates.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class UserPRM_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; }
        public string ExternalID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Non-nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        public DateTime PersonLastModifiedDate { get; set; }
        public DateTime UserPRMLastModifiedDate { get; set; }
    }
}
