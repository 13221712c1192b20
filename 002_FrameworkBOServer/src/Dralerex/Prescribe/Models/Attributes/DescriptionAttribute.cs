using System;

namespace Dralerex.Prescribe.Models.Attributes
{
   /// <summary>
   /// The display label of an enum member.
   /// </summary>
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class DescriptionAttribute : Attribute
   {
      public DescriptionAttribute(string description)
      {
         Description = description;
      }
      public string Description { get; }
   }
}
