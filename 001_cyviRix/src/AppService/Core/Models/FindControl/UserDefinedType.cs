/*
 * Three kinds by position: Default = 0, FalseValue = 1 and YesProtected = 2.
 */
namespace AppService.Core.Models.FindControl
{
    public enum UserDefinedType
    {
        Default,
        FalseValue,
        YesProtected
    }
}
