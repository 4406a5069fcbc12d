/*
 * Sets a default work-order completion-date range, the last 90 days up to now, when the options
 * object is assigned, then runs the base page's handling.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.History
{
	public partial class AdvancedOptionsScreen : MIVATIXAdvancedOptionsPage
	{
		public AdvancedOptionsScreen ()
		{
			InitializeComponent();
		}

        public override void AfterBusinessObjectAssignment()
        {
            // Each bound is checked separately, so a value already set is kept and only a missing
            // bound gets its default.
            if (AdvancedOptionsObject.GetGenericValue(">=WoCompletionDate") == null)
                AdvancedOptionsObject.SetGenericValue(">=WoCompletionDate", DateTime.Now.AddDays(-90));
            if (AdvancedOptionsObject.GetGenericValue("<=WoCompletionDate") == null)
                AdvancedOptionsObject.SetGenericValue("<=WoCompletionDate", DateTime.Now);
            base.AfterBusinessObjectAssignment();
        }
    }
}
