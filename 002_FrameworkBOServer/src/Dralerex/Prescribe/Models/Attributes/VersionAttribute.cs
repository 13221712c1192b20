/*
 * Tags a field with a VersionType. Because AllowMultiple is set, one field can carry several of
 * these attributes, one for each version it belongs to.
 */
using System;
using Dralerex.Prescribe.Models.ServiceContracts;

namespace Dralerex.Prescribe.Models.Attributes
{
   [AttributeUsage(AttributeTargets.Field,
                   AllowMultiple = true)]
   public sealed class VersionAttribute : Attribute
   {
      public VersionAttribute(VersionType version)
      {
         Version = version;
      }
      public VersionType Version { get; }
   }
}
