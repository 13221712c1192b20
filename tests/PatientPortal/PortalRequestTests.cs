/*
 * Runs XML client requests through ProcessClientRequest on the host's database. A PutPersonWeb
 * request stores a person's web-access flag and consent version, and the next GetPersonWeb request
 * for the same uid returns those values. An action name the processor does not know comes back as
 * an Errors element that names the action.
 */
using System;
using System.IO;
using System.Xml;
using FrameworkBO.Host;
using FrameworkBO.Util.ChartAccess.ClientRequest;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    [Collection("Start")]
    public class PortalRequestTests
    {
        [Fact]
        public void APortalAccountPutByOneRequestIsReturnedByTheNextAndAnUnknownActionIsRefused()
        {
            using (var server = ServerHost.Start(new StringWriter()))
            {
                var db = server.RuntimeContext.DBConnection;
                Guid personUid = Guid.NewGuid();
                var requests = new ProcessClientRequest();

                var put = new XmlDocument();
                // Every response is an XML document; success is judged by the absence of an Errors
                // node.
                put.LoadXml(requests.ProcessRequest(db, "<ClientRequest><ActionName>PutPersonWeb</ActionName><InputArguments><PersonUid>" + personUid +
                    "</PersonUid><PatientWebAccess>true</PatientWebAccess><ProductConsentVersion>3</ProductConsentVersion></InputArguments></ClientRequest>"));
                Assert.Null(put.SelectSingleNode("//Errors"));

                var get = new XmlDocument();
                get.LoadXml(requests.ProcessRequest(db, "<ClientRequest><ActionName>GetPersonWeb</ActionName><InputArguments><PersonUids><Uid>" + personUid +
                    "</Uid></PersonUids></InputArguments></ClientRequest>"));
                Assert.Equal(personUid.ToString(), get.SelectSingleNode("//PersonWebResult/PersonUid").InnerText);
                // The flag comes back as "True" although the request sent "true", so the test
                // compares against the returned text.
                Assert.Equal("True", get.SelectSingleNode("//PersonWebResult/PatientWebAccess").InnerText);
                Assert.Equal("3", get.SelectSingleNode("//PersonWebResult/ProductConsentVersion").InnerText);

                var unknown = new XmlDocument();
                unknown.LoadXml(requests.ProcessRequest(db, "<ClientRequest><ActionName>DeleteEverything</ActionName></ClientRequest>"));
                // The Errors text must name the unknown action that was sent.
                Assert.Contains("DeleteEverything", unknown.SelectSingleNode("//Errors").InnerText);
            }
        }
    }
}
