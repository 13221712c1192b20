/*
 * Gives the abstract ListCacheMachineBase a concrete type and adds nothing to it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCacheMachine : ListCacheMachineBase { }
}
