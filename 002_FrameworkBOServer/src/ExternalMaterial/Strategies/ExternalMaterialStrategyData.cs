/*
 * Carries the user id that location strategies receive as input.
 */
using System;

namespace FrameworkBO.Server.ExternalMaterial.Strategies
{
	public class ExternalMaterialStrategyData
	{
		public Guid UserUid { get; set; }
	}
}
