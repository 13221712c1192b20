/*
 * Builds a user's security access control XML in one pass over an object context, then keeps a
 * SecurityAccessControl parsed from that XML for later permission checks. GetSAC writes a root
 * holding the user's uid and login, one ac child per access control row, and optionally the
 * find-table and security lists. It both returns the string and replaces the stored instance.
 * GetPermission reads only that stored instance, so GetSAC must be called first, and each later
 * GetSAC call changes what GetPermission answers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// Builds a user's access control XML (the form <see cref="SecurityAccessControl"/> reads) from the user's
    /// access control rows, and answers permissions from it.
    /// </summary>
    public class SecurityAccessControlLoader
    {
        /// <summary>
        /// Set only by GetSAC, so it is null until GetSAC has run and GetPermission cannot answer
        /// before then.
        /// </summary>
        SecurityAccessControl sac;

        /// <summary>
        /// The access control XML of the user: one ac element per access control row (LoadAccessControl), the
        /// find tables' ids when <paramref name="includeFindTables"/>, the security items' ids when
        /// <paramref name="includeSecurityIds"/>.
        /// </summary>
        public string GetSAC(IDBContext dbContext, Guid userUid, bool includeFindTables, bool includeSecurityIds)
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("securityaccesscontrol");
            document.AppendChild(root);
            using (ObjectContext objectContext = dbContext.GetObjectContext(nameof(SecurityAccessControlLoader)))
            {
                UserPRM user = new UserPRMFactory(objectContext).FindObject(userUid);
                root.SetAttribute("UserUid", userUid.ToString());
                // An unknown user still yields a document: the uid is written and the name is left
                // empty.
                root.SetAttribute("UserName", user == null ? string.Empty : user.Login);

                XmlElement accessControl = Append(root, "accesscontrol");
                // Rows come from the named LoadAccessControl fetch with the user uid as its
                // parameter. The permission is written as its ToString text.
                foreach (AccessControl ac in new AccessControlFactory(objectContext).FetchEntityList("LoadAccessControl", "@UserPRMUid", userUid))
                {
                    XmlElement element = Append(accessControl, "ac");
                    element.SetAttribute("ObjectUid", ac.ObjectUid.ToString());
                    element.SetAttribute("ParentObjectUid", ac.ParentObjectUid.ToString());
                    element.SetAttribute("SecurityUid", ac.SecurityUid.ToString());
                    element.SetAttribute("Permission", ac.Permission.ToString());
                }

                if (includeFindTables)
                {
                    XmlElement findTables = Append(root, "findtable");
                    foreach (ListFindTable findTable in new ListFindTableFactory(objectContext).FindAllObjects())
                    {
                        XmlElement element = Append(findTables, "ft");
                        // The id is lowercased and a null id is stored as empty, so every Id in
                        // the document is lower case.
                        element.SetAttribute("Id", (findTable.Id ?? string.Empty).ToLower());
                        element.SetAttribute("FindTableUid", findTable.FindTableUid.ToString());
                        element.SetAttribute("Name", findTable.Name);
                    }
                }

                if (includeSecurityIds)
                {
                    XmlElement securities = Append(root, "security");
                    foreach (ListSecurity security in new ListSecurityFactory(objectContext).FindAllObjects())
                    {
                        XmlElement element = Append(securities, "s");
                        element.SetAttribute("Id", (security.Id ?? string.Empty).ToLower());
                        element.SetAttribute("SecurityUid", security.SecurityUid.ToString());
                        element.SetAttribute("Name", security.Name);
                    }
                }
            }
            string xml = document.OuterXml;
            sac = new SecurityAccessControl(xml);
            return xml;
        }

        /// <summary>The user's permission on the object, from the XML the last GetSAC built.</summary>
        public SecurityMask GetPermission(Guid objectUid)
        {
            return sac.GetPermission(objectUid);
        }

        static XmlElement Append(XmlElement parent, string name)
        {
            // CreateElement only creates the node. AppendChild attaches it and returns it, and the
            // cast turns it back into an element.
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }
    }
}
