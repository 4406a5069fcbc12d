/*
 * Declares a read-only Myself property that returns an object.
 */
namespace EvriDor
{
	public interface IMyselfable
	{
		object Myself
		{
			get;
		}
	}
}
