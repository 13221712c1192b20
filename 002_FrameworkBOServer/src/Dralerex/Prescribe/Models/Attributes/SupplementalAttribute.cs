/*
 * A marker attribute with no data that can be placed at most once on a property or a field.
 */
using System;

namespace Dralerex.Prescribe.Models.Attributes
{
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
                   AllowMultiple = false)]
   public sealed class SupplementalAttribute : Attribute
   {
      public SupplementalAttribute()
      {
      }
   }
}
