/*
 * Lets a model carry four phone slots. Each slot has a number string, a nullable Guid phone type
 * and an SMS-enabled flag, and the three properties for slot N share the digit N.
 */
namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public interface IHaveFourPhones
    {
        string PhoneNumber1 { get; set; }
        string PhoneNumber2 { get; set; }
        string PhoneNumber3 { get; set; }
        string PhoneNumber4 { get; set; }
        System.Guid? PhoneType1 { get; set; }
        System.Guid? PhoneType2 { get; set; }
        System.Guid? PhoneType3 { get; set; }
        System.Guid? PhoneType4 { get; set; }
        bool Phone1SMSEnabled { get; set; }
        bool Phone2SMSEnabled { get; set; }
        bool Phone3SMSEnabled {get; set;}
        bool Phone4SMSEnabled { get; set; }
    }
}
