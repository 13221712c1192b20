using System.IO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Neo
{
    [Collection("Start")]
    public class DataModelThroughStartTests
    {
        [Fact]
        public void EntitySavedInOneContextIsFoundFromASiblingByQualifier()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                var macro = new ListMacroFactory(context).CreateObject();
                macro.Name = "rtext";
                macro.DataContext = ListMacro.DataContexts.Visit;
                context.SaveChanges();

                var sibling = context.CreateSiblingContext();
                var found = new ListMacroFactory(sibling).FindFirst("Name = {0} and Inactive = {1} and DataContext = {2}", "rtext", false, ListMacro.DataContexts.Visit);

                Assert.Equal(macro.MacroUid, found.MacroUid);
                Assert.Throws<NeoException>(() => new ListMacroFactory(sibling).Find("Name = = {0}", "rtext"));
            }
        }
    }
}
