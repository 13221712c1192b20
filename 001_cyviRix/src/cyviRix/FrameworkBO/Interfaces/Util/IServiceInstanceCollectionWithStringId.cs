namespace cyviRix.FrameworkBO.Interfaces.Util
{
	/// <summary>
	/// Use this interface when you want to use ServiceInstanceCollection, but you wants the Id to by a string type.
	/// </summary>
	/// <typeparam name="T">Model class</typeparam>
	public interface IServiceInstanceCollectionWithStringId<out T>
	{
            /// <summary>
            /// T is covariant, so a derived model's collection can serve as its base type's.
            /// </summary>
            T Find(string instanceId);
	}
}
