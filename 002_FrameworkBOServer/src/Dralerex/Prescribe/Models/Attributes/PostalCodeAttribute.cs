/*
 * Validates a value of exactly five digits with nothing before or after them.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.Attributes
{
   public class PostalCodeAttribute : RegularExpressionAttribute
   {
      public PostalCodeAttribute() : base(@"^\d{5}$") {}
   }
}
