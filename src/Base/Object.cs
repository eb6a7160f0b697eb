namespace Base
{
	/// <summary>
	/// Common root of the request and response params that APIParamBuilder creates by name.
	/// </summary>
	public abstract class Object
	{
	}
}
