/*
 * Declares permission lookups that return a SecurityMask for a string id, an object uid, a parent
 * and child pair, a security group, a batch owner or a message. Alongside these are yes/no
 * IsSecurityAllowed checks and Validate members that take a Windows Forms owner window, with
 * overloads that add suppressMessage. The underlying XML is exposed through Xml and
 * GetSecurityObjects.
 */
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using System;
using System.Windows.Forms;
using System.Xml;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ISecurityAccessControl
    {
        SecurityMask GetFindTablePermission(String id);
        SecurityMask GetPermission(Guid objectUid);
        SecurityMask GetPermission(Guid parentObjectUid, Guid objectUid);
        SecurityMask GetPermission(String id);
        SecurityMask GetSecurityAccessControlKdb(String id, Guid parentObjectUid);
        SecurityMask GetSecurityAccessControlKdb(Guid securityUid, Guid parentObjectUid);
        bool IsSecurityAllowed(String id);
        bool IsSecurityAllowed(String id, Guid parentObjectUid);
        bool IsSecurityAllowed(Guid securityUid, Guid parentObjectUid);
        SecurityMask GetSecurityGroupMask(Guid securityGroupUid);
        bool ValidateAllowAccess(IWin32Window owner, String objectName);
        bool ValidateAllowAccess(IWin32Window owner, String objectNames, Boolean suppressMessage);
        /// <summary>
        /// Unlike the window overloads, this one returns void and takes an optional DBContext that
        /// defaults to null.
        /// </summary>
        void ValidateAllowAccess(string objectNames, DBContext dbContext = null);
        bool ValidateFindTablePermssion(IWin32Window owner, string id, bool newPermission, bool modifyPermission, bool deletePermission);
        bool ValidateFindTablePermssion(IWin32Window owner, string id, bool newPermission, bool modifyPermission, bool deletePermission, bool suppressMessage);
        SecurityMask GetBatchOwnerDataPermission(Guid batchOwnerUid, Guid accessingUserUid, SecurityMask defaultSecurityMask);
        SecurityMask GetARBatchSecurityMask(Guid ownerUid, Guid currentUserUid);
        SecurityMask GetMessagePermission(cyviRix.Prm.BusinessObject.Interfaces.IMessage message);
        XmlNodeList GetSecurityObjects(Guid objectUid);

        /// <summary>
        /// This is a read-only XmlDocument; GetSecurityObjects returns an XmlNodeList for a given
        /// object uid.
        /// </summary>
        XmlDocument Xml { get; }
    }
}
