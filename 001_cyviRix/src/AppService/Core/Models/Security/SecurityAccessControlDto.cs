/*
 * An access-control entry: its own Guid, an optional parent Guid, an optional Permission and an
 * int security mask number.
 */
using System;

namespace AppService.Core.Models.Security
{
    public class SecurityAccessControlDto
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public AppService.Core.Security.Permission? Permission { get; set; }
        public int SecurityMaskNumber { get; set; }
    }
}
