using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.Attributes
{
   public class EmailAttribute : RegularExpressionAttribute
   {
      /// <summary>
      /// A local part, one "@" and a dotted domain, with no spaces.
      /// </summary>
      public EmailAttribute() : base(@"^[^@\s]+@[^@\s]+\.[^@\s]+$") {}
   }
}
