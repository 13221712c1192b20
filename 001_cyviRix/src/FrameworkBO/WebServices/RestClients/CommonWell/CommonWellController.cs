/*
 * Declares a class with no members in the CommonWell namespace, while importing HTTP, web-utility
 * and response-object namespaces.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonResponseObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    public class CommonWellController
    {
    }
}
