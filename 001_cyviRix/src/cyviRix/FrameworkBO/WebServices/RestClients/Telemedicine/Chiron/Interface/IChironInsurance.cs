/*
 * Insurance contract: create reports a bool and get returns nothing.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.Interface
{
    public interface IChironInsurance
    {
        bool CreateInsurance();

        void GetInsurance();
    }
}
