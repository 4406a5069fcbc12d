/*
 * Declares one method through which a control runs its coordinating activities.
 */
using Xamarin.Forms;

namespace EvriDor.UI
{
    public interface ITMACoordinatingControl
    {
        void PerformCoordinatingActivities();
    }
}
