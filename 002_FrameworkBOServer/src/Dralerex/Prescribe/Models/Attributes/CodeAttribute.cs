using System;

namespace Dralerex.Prescribe.Models.Attributes
{
   /// <summary>
   /// The code an enum member stands for on the wire (an NCI or SCRIPT code such as "C48474").
   /// </summary>
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class CodeAttribute : Attribute
   {
      public CodeAttribute(string code)
      {
         Code = code;
      }
      public string Code { get; }
   }
}
