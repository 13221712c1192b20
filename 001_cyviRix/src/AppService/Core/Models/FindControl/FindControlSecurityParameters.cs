/*
 * Carries the current user's Guid as input to security handling.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FindControlSecurityParameters
    {
        public Guid CurrentUserUid { get; set; }
    }
}
