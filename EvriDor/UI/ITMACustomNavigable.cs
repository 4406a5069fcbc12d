/*
 * Hook for a page to handle its back button, with a settable async back action that returns a
 * bool.
 */
using System;
using System.Threading.Tasks;

namespace EvriDor.UI
{
	public interface ITMACustomNavigable
	{
		Task NavigationBackButtonWasPressed();

		Func<ITMACustomNavigable, Task<bool>> CustomBackAction { get; set; }
	}
}
