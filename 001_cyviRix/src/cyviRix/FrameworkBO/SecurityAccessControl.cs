/*
 * Answers permission questions from one access-control XML document parsed at construction.
 * Security ids map through security/s elements to uids, find-table ids map through findtable/ft,
 * and uids map to Permission integers under accesscontrol/ac or securitygroup/sg, which are
 * returned wrapped in SecurityMask. Ids are lower-cased before matching, so the XML must store Id
 * attributes in lower case. Most lookups that find nothing return a zero mask. The Validate
 * methods combine these lookups with message boxes, audit entries or an AccessDenied exception.
 */
using System;
using System.Xml;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using System.Collections.Generic;
using System.Windows.Forms;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Context;
using Neo.Core.Util;
using Neo.Core;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO
{
	public class SecurityAccessControl : ISecurityAccessControl
	{
		/// <summary>
		/// userUid and userName come from the root element's UserUid and UserName attributes, and
		/// are used for audit text and server audits.
		/// </summary>
		protected Guid userUid;   // authorized user
		protected string userName;
		protected XmlDocument document;


        /// <summary>
        /// Creates a new instance of the <see cref="SecurityAccessControl"/> class
        /// </summary>
        /// <param name="xml">The access control XML</param>
		public SecurityAccessControl(string xml)
		{
			// LoadXml throws on malformed XML, so construction fails rather than producing an
			// instance with no rules.
			document = new XmlDocument();
			document.LoadXml(xml);
            userUid = XmlUtil.GetAttributeValue<Guid>(document.DocumentElement, "UserUid");
			userName = document.DocumentElement.GetAttribute("UserName");
		}


        /// <summary>
        /// Gets the find table security mask
        /// </summary>
        /// <param name="id">The security id</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetFindTablePermission(string id)
        {
            // A find-table id that is not in the mapping throws DeveloperException. Unknown
            // security ids, by contrast, only produce a zero mask.
            XmlElement element = (XmlElement) document.SelectSingleNode("/securityaccesscontrol/findtable/ft[@Id='" + id.ToLower() + "']");
            if (element == null)
            {
                throw new DeveloperException("The FindTable Id of " + id + " could not be found in the security mapping");
            }
			
            Guid uid = XmlUtil.GetAttributeValue<Guid>(element, "FindTableUid");
            return GetPermission(uid);
        }


        /// <summary>
        /// Gets the permission for a member of a security group
        /// </summary>
        /// <param name="objectUid"></param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetPermission(Guid objectUid)
        {
            // An empty uid, a missing ac element, or a missing Permission attribute all give
            // SecurityMask(0). Only ObjectUid is matched, and the first match wins.
            if (objectUid == Guid.Empty)
            {
                return new SecurityMask(0);
            }

            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/accesscontrol/ac[@ObjectUid='" + objectUid.ToString() + "']");
            if (element == null)
            {
                return new SecurityMask(0);
            }
            int mask = XmlUtil.GetAttributeValue<int>(element, "Permission", 0);
            return new SecurityMask(mask);
        }

        /// <summary>
        /// Gets the security access control for a security group
        /// </summary>
        /// <param name="parentObjectUid">The parent object uid</param>
        /// <param name="objectUid">The object uid</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetPermission(Guid parentObjectUid, Guid objectUid)
        {
            // Both ParentObjectUid and ObjectUid must match on the same ac element.
            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/accesscontrol/ac[@ParentObjectUid='" +
                    parentObjectUid.ToString() + "' and @ObjectUid='" + objectUid.ToString() + "']");
            int mask = XmlUtil.GetAttributeValue<int>(element, "Permission", 0);
            return new SecurityMask(mask);
        }

        /// <summary>
        /// Gets the security access control for a security group
        /// </summary>
        /// <param name="id">The security id</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetPermission(string id)
        {
            // An unknown id resolves to Guid.Empty, which GetPermission(Guid) turns into a zero
            // mask.
            Guid uid = GetSecurityUid(id);
            return GetPermission(uid);
        }

        /// <summary>
        /// Gets the security access control for a security group
        /// </summary>
        /// <param name="id">The security id</param>
        /// <param name="parentObjectUid">The parent object uid</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetSecurityAccessControlKdb(string id, Guid parentObjectUid)
        {
            // The security uid resolved from the id is passed as the object uid, with
            // parentObjectUid as the parent.
            Guid uid = GetSecurityUid(id);
            return GetPermission(parentObjectUid, uid);
        }

        /// <summary>
        /// Gets the security access control for a security group
        /// </summary>
        /// <param name="securityUid">The security uid</param>
        /// <param name="parentObjectUid">The parent object uid</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetSecurityAccessControlKdb(Guid securityUid, Guid parentObjectUid)
        {
            return GetPermission(parentObjectUid, securityUid);
        }

        /// <summary>
        /// Determines if the access is allowed based on the security id
        /// </summary>
        /// <param name="id">The security id</param>
        /// <returns></returns>
        public bool IsSecurityAllowed(string id)
        {
            // The result comes from the mask's Allow property, with no parent object involved.
            Guid uid = GetSecurityUid(id);
            SecurityMask mask = GetPermission(uid);
            return IsSecurityAllowed(mask);
        }

        /// <summary>
        /// Determines if the access is allowed based on the security id
        /// </summary>
        /// <param name="id">The security id</param>
        /// <param name="parentObjectUid"></param>
        /// <returns></returns>
        public bool IsSecurityAllowed(string id, Guid parentObjectUid)
        {
            Guid uid = GetSecurityUid(id);
            return IsSecurityAllowed(uid, parentObjectUid);
        }

        /// <summary>
        /// Determines if the access is allowed based on the security id
        /// </summary>
        /// <param name="securityUid">The security uid</param>
        /// <param name="parentObjectUid"></param>
        /// <returns></returns>
        public bool IsSecurityAllowed(Guid securityUid, Guid parentObjectUid)
        {
            SecurityMask mask = GetPermission(parentObjectUid, securityUid);
            return IsSecurityAllowed(mask);
        }

        private bool IsSecurityAllowed(SecurityMask securityMask)
        {
            // A null mask is treated as denied.
            if (securityMask == null)
            {
                return false;
            }
            return securityMask.Allow;
        }

        /// <summary>
        /// Gets the security access control for a security group
        /// </summary>
        /// <param name="securityGroupUid">The security group uid</param>
        /// <returns>The security mask with the permissions</returns>
        public SecurityMask GetSecurityGroupMask(Guid securityGroupUid)
        {
            // Reads from securitygroup/sg by Uid. An empty uid or a missing entry gives a zero
            // mask.
            if (securityGroupUid == Guid.Empty)
            {
                return new SecurityMask(0);
            }

            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/securitygroup/sg[@Uid='" + securityGroupUid.ToString() + "']");
            if (element == null)
            {
                return new SecurityMask(0);
            }
            int mask = XmlUtil.GetAttributeValue<int>(element, "Permission", 0);
            return new SecurityMask(mask);
        }

        /// <summary>
        /// Validates that the current user has access to the find display
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="objectName"></param>
        /// <returns></returns>
        public bool ValidateAllowAccess(IWin32Window owner, string objectName)
        {
            return ValidateAllowAccess(owner, objectName, false);
        }

        /// <summary>
        /// Validates that the current user has access to the find display
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="objectNames"></param>
        /// <param name="suppressMessage"></param>
        /// <returns></returns>
        public bool ValidateAllowAccess(IWin32Window owner, string objectNames, bool suppressMessage)
        {
            // Access is granted as soon as any one of the ';'-separated names is allowed.
            // Otherwise the denied names' display Names are joined with " or ", falling back to
            // the raw name. Example: "billing;reports", both denied, shows "You do not have access
            // to the Billing or Reports function." when the Names are Billing and Reports.
            string systemText = string.Empty;
            string[] names = objectNames.Split(';');
            foreach (string objectName in names)
            {
                if (GetPermission(objectName.Trim()).Allow)
                {
                    return true;
                }

                string secName = GetSecurityName(objectName.Trim());
                if (string.IsNullOrEmpty(secName))
                {
                    secName = objectName;
                }
                if (systemText == string.Empty)
                {
                    systemText = secName;
                }
                else
                {
                    systemText += " or " + secName;
                }
            }

            if (!suppressMessage)
            {
                if (owner != null)
                {
                    MessageBox.Show(owner, "You do not have access to the " + systemText +
                            " function.", "Security Error");
                }
                else
                {
                    MessageBox.Show("You do not have access to the " + systemText +
                            " function.", "Security Error");
                }
            }
            // An audit entry is written for every denial unless objectNames is exactly
            // "securityauditonly". The message box is governed only by suppressMessage.
            string auditText = "User " + (string.IsNullOrEmpty(userName) ? "unknown" : userName);
            if (objectNames != "securityauditonly")
            {
                Auditing.WriteAudit(auditText + " access denied to " + objectNames, "security");
            }

            return false;
        }

        /// <summary>
        /// Validates that the current user has access to the find display
        /// </summary>
        /// <param name="objectNames"></param>
        /// <param name="dbContext"></param>
        public void ValidateAllowAccess(string objectNames, DBContext dbContext = null)
        {
            // Same allow rule as the UI overload, but a denial throws AccessDenied instead of
            // returning false. The audit goes to the server, with the machine name and userUid,
            // when a dbContext is supplied.
            string[] names = objectNames.Split(';');
            foreach (string objectName in names)
            {
                if (GetPermission(objectName.Trim()).Allow)
                {
                    return;
                }
            }

            string auditText = "User " + (string.IsNullOrEmpty(userName) ? "unknown" : userName);
			
            if (objectNames != "securityauditonly")
            {
                string audit = $"{auditText} access denied to {objectNames}";
                if (dbContext == null)
                {
                    Auditing.WriteAudit(audit, "security");
                }
                else 
                {
                    Auditing.WriteAuditServer(dbContext, Environment.MachineName, audit, "security", Guid.Empty, string.Empty, userUid);
                }
            }
            throw new AccessDenied("The user does not have access to " + objectNames);
        }

        /// <summary>
        /// Validates the master file (database) permissions
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="id"></param>
        /// <param name="newPermission"></param>
        /// <param name="modifyPermission"></param>
        /// <param name="deletePermission"></param>
        /// <returns></returns>
        public bool ValidateFindTablePermssion(IWin32Window owner, string id, bool newPermission, bool modifyPermission, bool deletePermission)
        {
            return ValidateFindTablePermssion(owner, id, newPermission, modifyPermission, deletePermission, false);
        }

        /// <summary>
        /// Validates the master file (database) permissions
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="id"></param>
        /// <param name="newPermission"></param>
        /// <param name="modifyPermission"></param>
        /// <param name="deletePermission"></param>
        /// <param name="suppressMessage"></param>
        /// <returns></returns>
        public bool ValidateFindTablePermssion(IWin32Window owner, string id, bool newPermission, bool modifyPermission,
                bool deletePermission, bool suppressMessage)
        {
            // The display name comes from the ft element. New, modify and delete are checked in
            // that order, and the first missing permission produces the message and the false
            // result.
            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/findtable/ft[@Id='" + id.ToLower() + "']");
            string name = element.GetAttribute("Name");
            SecurityMask securityMask = GetFindTablePermission(id);
            if (newPermission && !securityMask.New)
            {
                if (!suppressMessage)
                {
                    MessageBox.Show(owner, "You do not have permission to create a " + name + ".", "Security Error");
                }
                return false;
            }
            if (modifyPermission && !securityMask.Modify)
            {
                if (!suppressMessage)
                {
                    MessageBox.Show(owner, "You do not have permission to modify a " + name + ".", "Security Error");
                }
                return false;
            }
            if (deletePermission && !securityMask.Delete)
            {
                if (!suppressMessage)
                {
                    MessageBox.Show(owner, "You do not have permission to delete a " + name + ".", "Security Error");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get batch owner data permission
        /// </summary>
        /// <param name="batchOwnerUid"></param>
        /// <param name="accessingUserUid"></param>
        /// <param name="defaultSecurityMask"></param>
        /// <returns></returns>
        public SecurityMask GetBatchOwnerDataPermission(Guid batchOwnerUid, Guid accessingUserUid, SecurityMask defaultSecurityMask)
        {
            // An empty owner uid, or an owner entry whose mask is 0, falls back to
            // defaultSecurityMask.
            if (batchOwnerUid == Guid.Empty)
            {
                return defaultSecurityMask;
            }

            SecurityMask sccOwner = GetPermission(batchOwnerUid, SystemGuid.BatchOwnerDataSecurityUid);
            if (sccOwner.Mask == 0)
            {
                return defaultSecurityMask;
            }
            return sccOwner;
        }

        /// <summary>
        /// Gets the modify mask for batch owner
        /// </summary>
        /// <param name="ownerUid"></param>
        /// <param name="currentUserUid"></param>
        /// <returns></returns>
        public SecurityMask GetARBatchSecurityMask(Guid ownerUid, Guid currentUserUid)
        {
            // When the owner is set and differs from the current user, the system batch mask is
            // ANDed with (owner mask | denyMask). Bits set in denyMask pass through from the
            // system mask unchanged, while the remaining bits survive only if the owner mask also
            // has them.
            SecurityMask systemSccBatch = GetPermission(SystemGuid.BatchSecurityUid);
            if (ownerUid != Guid.Empty)
            {
                if (ownerUid != currentUserUid)
                {
                    SecurityMask ownerSccBatch = GetBatchOwnerDataPermission(ownerUid, currentUserUid, new SecurityMask(0));
                    int denyMask = -389;
                    systemSccBatch = new SecurityMask(systemSccBatch.Mask & (ownerSccBatch.Mask | denyMask));
                }
            }
            return systemSccBatch;
        }

        public SecurityMask GetMessagePermission(IMessage message)
        {
            // Each message user adds its UserUid, or its UserGroupUid when the UserUid is empty.
            // Users that are both detached and deleted are skipped. The Everyone group also sets
            // optionalMask.
            List<Guid> uids = new List<Guid>();
            int permission = 0; // special mask for message permission optional field for everyone
            foreach (MessageUser messageUser in message.MessageUserMessage)
            {
                if (messageUser.IsDetached && messageUser.IsDeleted)
                {
                    continue;
                }
                if (messageUser.UserUid != Guid.Empty)
                {
                    uids.Add(messageUser.UserUid);
                }
                else if (messageUser.UserGroupUid != Guid.Empty)
                {
                    uids.Add(messageUser.UserGroupUid);
                }

                if (messageUser.UserGroupUid == SystemGuid.Everyone)
                {
                    const int optionalMask = 128;
                    permission |= optionalMask;
                }
            }
            // The Permission values of all ac entries under the message security uid whose
            // ParentObjectUid matches any collected uid are ORed together. Example: U has 1 and G
            // has 4, giving 5, or 133 with Everyone. Repeated uids do not change the result.
            XmlNodeList nodes = document.SelectNodes("/securityaccesscontrol/accesscontrol/ac[@SecurityUid='" + SystemGuid.MessageSecurityUid.ToString() + "']");
            foreach (XmlElement element in nodes)
            {
                Guid parentObjectUid = XmlUtil.GetAttributeValue<Guid>(element, "ParentObjectUid");
                foreach (Guid uid in uids)
                {
                    if (parentObjectUid == uid)
                    {
                        permission |= XmlUtil.GetAttributeValue<int>(element, "Permission", 0);
                    }
                }
            }
            return new SecurityMask(permission);
        }

        /// <summary>
        /// The xml nodes of a particular <code>objectUid</code>
        /// </summary>
        /// <param name="objectUid">The <code>objectUid</code> to get the nodes for</param>
        /// <returns>A list of <code>XmlElements</code>s</returns>
        public XmlNodeList GetSecurityObjects(Guid objectUid)
        {
            // Returns every ac element for the object, across all parent objects.
            return document.SelectNodes("/securityaccesscontrol/accesscontrol/ac[@ObjectUid='" + objectUid.ToString() + "']");
        }

        /// <summary>
        /// Maps an id to its SecurityUid, or to Guid.Empty when no s element matches.
        /// </summary>
        protected Guid GetSecurityUid(string id)
        {
            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/security/s[@Id='" + id.ToLower() + "']");
            if (element == null)
            {
                return Guid.Empty;
            }
            return XmlUtil.GetAttributeValue<Guid>(element, "SecurityUid");
        }

        /// <summary>
        /// Returns null when the id is unknown, which lets ValidateAllowAccess fall back to the raw
        /// name.
        /// </summary>
        protected string GetSecurityName(string id)
        {
            XmlElement element = (XmlElement)document.SelectSingleNode("/securityaccesscontrol/security/s[@Id='" + id.ToLower() + "']");
            if (element == null)
            {
                return null;
            }
            return element.GetAttribute("Name");
        }

        /// <summary>
        /// Exposes the live parsed document, not a copy, so changes to it affect every later
        /// lookup.
        /// </summary>
        public XmlDocument Xml
        {
            get { return document; }
        }
	}
}
