/*
 * Resolves a find-control behavior by Id, first from stored behaviors that are not inactive, then
 * from the dynamic service that builds one from a find table. IsDynamic is true only when the
 * stored lookup misses and the dynamic one succeeds. Find is null when both fail.
 */
using AppService.Core.Models.Security;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Util.AngularFindControl;

public class AngularFindControlService : IAngularFindControlService
{
    /// <summary>
    /// View, Add and Edit rights given to dynamically built behaviors; DynamicFindControlService
    /// stores them cast to short.
    /// </summary>
    public static readonly TokenType DefaultListFindControlBehaviorTokenType = TokenType.View | TokenType.Add |
        TokenType.Edit;

    private readonly IDynamicFindControlService _dynamicFindControlService;

    public AngularFindControlService(IDynamicFindControlService dynamicFindControlService)
    {
        _dynamicFindControlService = dynamicFindControlService;
    }

    public PossiblyDynamicFindControlBehavior GetPossiblyDynamicFindControlBehavior(ObjectContext context, string id)
    {
        PossiblyDynamicFindControlBehavior result = new PossiblyDynamicFindControlBehavior();

        ListFindControlBehavior find = GetFindControlBehavior(context, id);

        result.Find = find;
        result.IsDynamic = false;

        if (find == null)
        {
            find = _dynamicFindControlService.GetListFindControlBehavior(context, id);
            result.Find = find;
            result.IsDynamic = find != null;
        }

        return result;
    }

    private static ListFindControlBehavior GetFindControlBehavior(ObjectContext objectContext, string Id)
    {
        // Only a behavior with Inactive = 0 matches; Id is passed as a format argument to the
        // filter.
        ListFindControlBehavior findControlBehavior = new ListFindControlBehaviorFactory(objectContext).FindFirst("Inactive = 0 and Id = {0}", Id);

        return findControlBehavior;
    }
}
