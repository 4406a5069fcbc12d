/*
 * Contract for a view that holds a current business object plus extra managed objects, registers
 * the data controls bound to it, and is told when the object changes or is assigned. It also
 * exposes the edit mode, the controls managed in that mode, and a call to set up the fields again.
 */
using System;
using System.Collections.Generic;
using EvriDor.DataModel;

namespace EvriDor.UI
{
    public interface ITMABusinessObjectContainer
    {
		void RegisterDataControl(ITMADataControl ctrl);
		IEnumerable<ITMADataControl> DataControls { get; }
		IList<ITMADataControl> EditModeManagedControls { get; set; }
        MIVATIXBusinessObject BusinessObject { get; set; }
        void BusinessObjectDidChange(Boolean has_changes = true);
        void AfterBusinessObjectAssignment();
		List<MIVATIXBusinessObject> AdditionalManagedObjects { get; }

        Boolean IsEditMode { get; }
        void ResetupFields();
    }
}
