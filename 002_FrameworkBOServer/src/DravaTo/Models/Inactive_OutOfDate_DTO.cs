/*
 * Names a table and an entity Guid to mark inactive, together with the parent entity and the
 * modifying user.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Inactive_OutOfDate_DTO
    {
        public string DralanoTable { get; set; }
        public Guid EntityId { get; set; }
        public Guid VendorParentEntityId { get; set; }
        public Guid VendorModifyUserId { get; set; }
        /// <summary>
        /// Provides up to two more table and entity pairs. The entity ids are nullable, so either
        /// slot can be left empty.
        /// </summary>
        public string AdditionalDralanoTable1 { get; set; }
        public Guid? AdditionalEntityId1 { get; set; }
        public string AdditionalDralanoTable2 { get; set; }
        public Guid? AdditionalEntityId2 { get; set; }
    }
}
