/*
 * Receives change notifications that carry the sender, the selected object, value and label, and a
 * listener entry.
 */
using System;
namespace EvriDor.UI
{
    public interface ITMANotificationListener
    {
        void ReceiveChangeNotification(Object o, Object selectedObject, object selectedValue, string selectedLabel, MIVATIXNotificationListenerEntry n);
    }
}
