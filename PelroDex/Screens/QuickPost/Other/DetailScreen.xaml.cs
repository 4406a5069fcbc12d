/*
 * Appends the text of the chosen action to the comment of the bound charge as a new line. It then
 * refreshes the comment control and clears the action picker, and does nothing when no charge or
 * action is set.
 */
using System;
using PelroDex.UI;
using EvriDor.DataModel;
using EvriDor.UI;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.QuickPost.Other
{
    public partial class DetailScreen : PelroDex.UI.QuickPostTaskDetailPage
    {
        public DetailScreen()
        {
			InitializeComponent();
			WorkOrderLookup = woLookup;
			WorkOrderTaskLookup = tskLookup;
        }

        public void CommentActionSelected( object o, EventArgs e )
		{
			var tCharge = this.BusinessObject as MIVATIXWorkOrderCharge;
			if (tCharge != null)
			{
				var tAction = this.action_field.SelectedObject as MIVATIXAction;
				if (tAction != null)
				{
					// A null comment counts as empty, so a null comment plus action "Inspect"
					// gives "Inspect\n".
					var tExistingComment = tCharge.ExComment ?? "";
					tCharge.ExComment = tExistingComment + tAction.AtAction + "\n";
					this.comment_field.ReloadControl();
					this.action_field.SelectFeedObject(null);
                }
            }
		}
    }
}
