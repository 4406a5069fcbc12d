using System;

using Xamarin.Forms;
using EvriDor.DataModel;
using EvriDor.UI;


using PelroDex.DataModel;


namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	public partial class CommentDetailScreen : MIVATIXDetailPage
	{
		public CommentDetailScreen()
		{
			InitializeComponent ();

		}

		public  void AfterActionSelected (object o, EventArgs e)
		{


			var te = o as MIVATIXTextFieldLookup;

			if (te != null) {

				var act = te.SelectedObject as MIVATIXAction;

				if (act != null) {

					var cmt = BusinessObject as MIVATIXWorkOrderTaskComment;

					if (cmt != null) {

						// Separates the appended action from existing text with a blank line;
						// blank or null text is replaced, not padded.
						if (!String.IsNullOrWhiteSpace(cmt.WotComment) )
						{
							cmt.WotComment += "\n\n";
						}
						else
						{
							cmt.WotComment = "";
						}
						cmt.WotComment += act.AtAction;
						comment_field.ReloadControl ();
						// Marks the page dirty since the comment text changed in code, not through
						// the field.
						BusinessObjectDidChange (true);
					}
				}
			}
		}

		override public void SaveClicked(object o, EventArgs evtargs)
        {
			// Sync flags must be set before the base save persists the objects.
			BeforeObjectSave();
            base.SaveClicked(o, evtargs);

        }



        void BeforeObjectSave()
        {
            var cmt = this.BusinessObject as MIVATIXWorkOrderTaskComment;

			// Assumes the page's business object is always a comment; a null here throws.
			var task = cmt.Task;


            // Only unsaved comments created on this device (negative Id) change sync flags.
            if (cmt.OriginatedOnDevice && cmt.Id<0)
            {
                cmt.SyncStatus = "1";
				if (task != null) {
					if (task.Id<0)
					{
						// new task so anything in the workorder must be new as well
						if ((task.CurrentWorkOrder?.Id ?? 0) > 0) {

							task.CurrentWorkOrder.SyncStatus = "2";

						}
					}
					else if (task.SyncStatus.Equals("0"))
					{
						// maybe the task wasn't previously dirty, but if a comment is added, it needs it
						task.SyncStatus = "2";
						// plus in this case, the workorder needs to be triggered to send changed data as well
						if ((task.CurrentWorkOrder?.Id ?? 0) > 0)
						{
							task.CurrentWorkOrder.SyncStatus = "2";
						}

					}
					else if (cmt.HasChanges) // comment is new here, so it keeps the new status
					{
						cmt.SyncStatus = "1";
						task.SyncStatus = "2";
					}

				}
            }

        }
	}
}
