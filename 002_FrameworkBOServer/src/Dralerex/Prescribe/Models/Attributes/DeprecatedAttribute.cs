using System;

namespace Dralerex.Prescribe.Models.Attributes
{
   /// <summary>
   /// Marks an enum member that is still understood but no longer sent.
   /// </summary>
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class DeprecatedAttribute : Attribute
   {
   }
}
