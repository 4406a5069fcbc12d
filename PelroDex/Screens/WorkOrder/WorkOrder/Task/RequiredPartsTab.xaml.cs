/*
 * Shows a work order task's required parts in a listing page and fills in defaults on each part
 * the list inserts. On first appearance it pulls the parts by the task's work order Id, not the
 * task Id, then reloads the list. After an insert, a hook first saves the work order and the task
 * when the task's Id is negative, then sets the new part's own Id, technician and dates. A button
 * opens an availability check screen on the same business object.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelroDex.DataModel;
using EvriDor;
using EvriDor.UI;
using System.Threading.Tasks;
using EvriDor.DataModel;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RequiredPartsTab : MIVATIXListingPage
	{
		public RequiredPartsTab()
		{
			InitializeComponent();
            ListingView.PostInsertionModificationAction = (obj) =>
            {
                MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
                // Only a task with a negative Id is saved first; the inserted part
                // gets its defaults either way.
                if (tsk.Id < 0)
                {
                    //prepopulate for new object
                    PreSaveBeforeReqPart(tsk, obj);
                }
                else
                {
                    SetUpReqPart(obj);
                }
            };
		}
		public override void PageWillAppearFirstTime()
        {
            base.PageWillAppearFirstTime();
            LoadRequiredParts();
        }

        public async System.Threading.Tasks.Task LoadRequiredParts()
        {
            MIVATIXWorkOrderTask tsk = BusinessObject as MIVATIXWorkOrderTask;
            if(tsk is object)
            {
                await MIVATIXWorkOrderRequiredPart.PullRequiredPartsForWorkOrderId(tsk.WotaskWoId);
                // The reload is posted to the main thread because the list is a UI element and
                // must be updated there.
                Device.BeginInvokeOnMainThread(()=>{
                    ListingView.ReloadData();
                });
            }
        }

        public void CheckAvailability_Clicked(Object o, EventArgs e)
        {
            RequiredPartAvailabilityCheckScreen reqPartCheck = new RequiredPartAvailabilityCheckScreen();
            // The check screen gets the task itself, not a selected part.
            reqPartCheck.BusinessObject = BusinessObject;
            Navigation.PushAsync(reqPartCheck);
        }

        public  void PreSaveBeforeReqPart(MIVATIXWorkOrderTask tsk, MIVATIXBusinessObject obj)
        {
            //Save the parent first. Then assign id to the required part. 
            tsk.CurrentWorkOrder.SaveBusinessObject(true);
            tsk.SaveBusinessObject(true);
            SetUpReqPart(obj);
        }

        void SetUpReqPart(MIVATIXBusinessObject obj)
        {
            MIVATIXWorkOrderRequiredPart wreqpt = obj as MIVATIXWorkOrderRequiredPart;
            if(wreqpt is object)
            {
                // The part's own Id is copied in. For a negative task Id this runs only after the
                // saves above.
                wreqpt.WoreqpaId = wreqpt.Id;
                wreqpt.WoreqpaWkId = MIVATIXUtility.WkId;
                // With no current tech, the name is left null.
                wreqpt.WkName = MIVATIXPersonnel.CurrentTech?.WkLastFirstName;
                wreqpt.WoreqpaRequiredDate = DateTime.Now;
                // A new part starts with a converted quantity of zero.
                wreqpt.WoreqpaConvertedQuantity = 0;
            }
        }
	}
}
