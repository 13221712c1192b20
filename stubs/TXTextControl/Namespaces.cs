// Part of the TX Text Control stand-in: namespaces the code imports but takes no members from yet.
namespace TXTextControl.DocumentServer { internal static class NamespaceMarker { } }
namespace TXTextControl.Windows.Forms.DocumentObjectModel { internal static class NamespaceMarker { } }
