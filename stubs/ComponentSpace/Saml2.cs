// Stand-in for ComponentSpace.SAML2: the SAML 2.0 assertion and response classes the code builds, written out as
// SAML 2.0 XML (OASIS assertion and protocol namespaces), and an enveloped XML signature over an assertion made
// with System.Security.Cryptography.Xml.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ComponentSpace.SAML2
{
    public static class SamlXml
    {
        public const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";
        public const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        public static string Now(DateTime t) => t.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        public static XmlElement Add(XmlNode parent, string name, string text = null, string ns = Assertion)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement e = doc.CreateElement(ns == Assertion ? "saml" : "samlp", name, ns);
            if (text != null) e.InnerText = text;
            parent.AppendChild(e);
            return e;
        }
    }
}

namespace ComponentSpace.SAML2.Assertions
{
    using ComponentSpace.SAML2;

    public abstract class StatementAbstractType { internal abstract void WriteTo(XmlElement parent); }

    public class Issuer { public Issuer(string name) { Name = name; } public string Name { get; set; } }
    public class NameID { public NameID(string name) { Name = name; } public string Name { get; set; } }
    public class AuthnContextClassRef { public AuthnContextClassRef(string uri) { Uri = uri; } public string Uri { get; set; } }
    public class AuthnContext { public AuthnContextClassRef AuthnContextClassRef { get; set; } }
    public class SubjectConfirmationData { public string Recipient { get; set; } }

    public class SubjectConfirmation
    {
        public SubjectConfirmation(string method) { Method = method; }
        public string Method { get; set; }
        public SubjectConfirmationData SubjectConfirmationData { get; set; }
    }

    public class Subject
    {
        public Subject(NameID nameID) { NameID = nameID; }
        public NameID NameID { get; set; }
        public List<SubjectConfirmation> SubjectConfirmations { get; } = new List<SubjectConfirmation>();
    }

    public class Conditions
    {
        public Conditions(TimeSpan lifetime) { NotBefore = DateTime.UtcNow; NotOnOrAfter = NotBefore + lifetime; }
        public DateTime NotBefore { get; set; }
        public DateTime NotOnOrAfter { get; set; }
    }

    public class AuthnStatement : StatementAbstractType
    {
        public AuthnContext AuthnContext { get; set; }
        public DateTime AuthnInstant { get; set; } = DateTime.UtcNow;
        internal override void WriteTo(XmlElement parent)
        {
            XmlElement e = SamlXml.Add(parent, "AuthnStatement");
            e.SetAttribute("AuthnInstant", SamlXml.Now(AuthnInstant));
            if (AuthnContext?.AuthnContextClassRef != null) SamlXml.Add(SamlXml.Add(e, "AuthnContext"), "AuthnContextClassRef", AuthnContext.AuthnContextClassRef.Uri);
        }
    }

    public class SAMLAttribute
    {
        public SAMLAttribute(string name, string nameFormat, string friendlyName, string value) { Name = name; NameFormat = nameFormat; FriendlyName = friendlyName; Value = value; }
        public string Name { get; set; }
        public string NameFormat { get; set; }
        public string FriendlyName { get; set; }
        public string Value { get; set; }
    }

    public class AttributeStatement : StatementAbstractType
    {
        public List<SAMLAttribute> Attributes { get; } = new List<SAMLAttribute>();
        internal override void WriteTo(XmlElement parent)
        {
            XmlElement e = SamlXml.Add(parent, "AttributeStatement");
            foreach (SAMLAttribute a in Attributes)
            {
                XmlElement ae = SamlXml.Add(e, "Attribute");
                ae.SetAttribute("Name", a.Name);
                ae.SetAttribute("NameFormat", a.NameFormat);
                ae.SetAttribute("FriendlyName", a.FriendlyName);
                SamlXml.Add(ae, "AttributeValue", a.Value ?? "");
            }
        }
    }

    public class SAMLAssertion
    {
        public string ID { get; set; } = "_" + Guid.NewGuid().ToString("N");
        public DateTime IssueInstant { get; set; } = DateTime.UtcNow;
        public Issuer Issuer { get; set; }
        public Subject Subject { get; set; }
        public Conditions Conditions { get; set; }
        public List<StatementAbstractType> Statements { get; } = new List<StatementAbstractType>();

        public XmlElement ToXml()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            XmlElement a = SamlXml.Add(doc, "Assertion");
            a.SetAttribute("ID", ID);
            a.SetAttribute("Version", "2.0");
            a.SetAttribute("IssueInstant", SamlXml.Now(IssueInstant));
            if (Issuer != null) SamlXml.Add(a, "Issuer", Issuer.Name);
            if (Subject != null)
            {
                XmlElement s = SamlXml.Add(a, "Subject");
                if (Subject.NameID != null) SamlXml.Add(s, "NameID", Subject.NameID.Name);
                foreach (SubjectConfirmation c in Subject.SubjectConfirmations)
                {
                    XmlElement ce = SamlXml.Add(s, "SubjectConfirmation");
                    ce.SetAttribute("Method", c.Method);
                    if (c.SubjectConfirmationData != null)
                    {
                        XmlElement d = SamlXml.Add(ce, "SubjectConfirmationData");
                        if (c.SubjectConfirmationData.Recipient != null) d.SetAttribute("Recipient", c.SubjectConfirmationData.Recipient);
                    }
                }
            }
            if (Conditions != null)
            {
                XmlElement c = SamlXml.Add(a, "Conditions");
                c.SetAttribute("NotBefore", SamlXml.Now(Conditions.NotBefore));
                c.SetAttribute("NotOnOrAfter", SamlXml.Now(Conditions.NotOnOrAfter));
            }
            foreach (StatementAbstractType st in Statements) st.WriteTo(a);
            return a;
        }
    }

    public static class SAMLAssertionSignature
    {
        /// <summary>Signs the assertion in place: an enveloped RSA-SHA256 signature after its Issuer, with the certificate in KeyInfo.</summary>
        public static void Generate(XmlElement assertion, AsymmetricAlgorithm signingKey, X509Certificate2 certificate)
        {
            var signed = new SignedXml(assertion) { SigningKey = signingKey };
            signed.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signed.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            var reference = new Reference("#" + assertion.GetAttribute("ID")) { DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256" };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signed.AddReference(reference);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signed.KeyInfo = keyInfo;
            signed.ComputeSignature();
            XmlElement signature = signed.GetXml();
            XmlNode issuer = assertion["Issuer", SamlXml.Assertion];
            assertion.InsertAfter(assertion.OwnerDocument.ImportNode(signature, true), issuer);
        }
    }
}

namespace ComponentSpace.SAML2.Protocols
{
    using ComponentSpace.SAML2;

    public class SAMLResponse
    {
        public string ID { get; set; } = "_" + Guid.NewGuid().ToString("N");
        public DateTime IssueInstant { get; set; } = DateTime.UtcNow;
        public List<XmlElement> Assertions { get; } = new List<XmlElement>();

        public XmlElement ToXml()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            XmlElement r = SamlXml.Add(doc, "Response", null, SamlXml.Protocol);
            r.SetAttribute("ID", ID);
            r.SetAttribute("Version", "2.0");
            r.SetAttribute("IssueInstant", SamlXml.Now(IssueInstant));
            // This stub always writes a Success status and never writes an Issuer, because its
            // SAMLResponse has no Status or Issuer property; ComponentSpace's SAMLResponse instead
            // writes whatever Status and Issuer have been set on it.
            XmlElement status = SamlXml.Add(r, "Status", null, SamlXml.Protocol);
            SamlXml.Add(status, "StatusCode", null, SamlXml.Protocol).SetAttribute("Value", "urn:oasis:names:tc:SAML:2.0:status:Success");
            foreach (XmlElement a in Assertions) r.AppendChild(doc.ImportNode(a, true));
            return r;
        }
    }
}
