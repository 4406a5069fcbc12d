using System;
using System.Linq;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;
using EvriDor.UI;
using EvriDor.DataModel;
using EvriDor;
using Newtonsoft.Json.Linq;

namespace PelroDex.Screens.PartDisbursement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "StyleCop.SA1600")]
    public partial class DetailScreen : MIVATIXDetailPage
    {
        public DetailScreen()
        {
            this.InitializeComponent();
        }

        #region Control Events
        /// <summary>
        /// Saves and add was clicked.
        /// </summary>
        /// <param name="o">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        public void SaveAndAddWasClicked(object o, EventArgs e)
        {
            var partDisbursement = this.BusinessObject as MIVATIXPartDisbursement;
            if (this.IsSavablePartDisbursement())
            {
                // First save this part disbursement
                partDisbursement.SaveBusinessObject(true);
                // Create new part disbursement with some values prepopulated: it takes over the
                // work order, task, technician, date and move type, so part and quantity start
                // empty and the saved entry stays as it is.
                var newPartDisbursement = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXPartDisbursement>();
                newPartDisbursement.OhWoId = partDisbursement.OhWoId;
                newPartDisbursement.OhWoTaskId = partDisbursement.OhWoTaskId;
                newPartDisbursement.FoDescription = partDisbursement.FoDescription;
                newPartDisbursement.OhWkId = partDisbursement.OhWkId;
                newPartDisbursement.OhMoveDate = partDisbursement.OhMoveDate;
                newPartDisbursement.OhMoveType = partDisbursement.OhMoveType;
                if (partDisbursement.OhWoId == null)
                {
                    // With no work order id the lookups show only their labels, so those are
                    // copied too.
                    newPartDisbursement.OhWoNo = partDisbursement.OhWoNo;
                    newPartDisbursement.OhJobCode = partDisbursement.OhJobCode;
                    newPartDisbursement.OhWkName = partDisbursement.OhWkName;
                }
                // Assigning BusinessObject reruns AfterBusinessObjectAssignment; move type and
                // date are already copied, so the defaults there leave them unchanged.
                this.BusinessObject = newPartDisbursement;

                // Resetup fields
                this.ResetupFields();
            }
            else
            {
                // Alert the user that this part disbursement cannot be saved
                this.ShowNotSavableAlert();
            }
        }

        /// <summary>
        /// Determines whether this instance is savable part disbursement.
        /// </summary>
        /// <returns><c>true</c> if this instance is savable part disbursement; otherwise, <c>false</c>.</returns>
        private bool IsSavablePartDisbursement()
        {
            // Checks the controls rather than the business object, so a value typed but not yet
            // written back still counts; the quantity only has to be non-blank here.
            return this.workOrderLookup.HasSomeValue
            && this.workOrderTaskLookup.HasSomeValue
            && this.partLookup.HasSomeValue
            && !string.IsNullOrWhiteSpace(this.quantityField.Text);
        }

        /// <summary>
        /// Shows the not savable alert.
        /// </summary>
        private void ShowNotSavableAlert()
        {
            this.DisplayAlert(
                MIVATIXUtility.Translate("iPadSystemMessages/msgErrorSaving", "Error Saving"),
                MIVATIXUtility.Translate("iPadSystemMessages/msgMissingRequiredData", "Missing required data. See Status for details."),
                MIVATIXUtility.OK_BUTTON_TITLE);
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Afters the business object assignment.
        /// </summary>
        public override void AfterBusinessObjectAssignment()
        {
            base.AfterBusinessObjectAssignment();

            var pd = this.BusinessObject as MIVATIXPartDisbursement;
            if (pd.OhMoveType == null)
            {
                // New entries default to Disbursement (5); the other choice on the screen is
                // Return (2).
                pd.OhMoveType = 5;
            }

            if (pd.OhMoveDate == null)
            {
                // The date picker is disabled, so this default is the only date a new entry gets
                // unless one is copied over by Save and Add.
                pd.OhMoveDate = DateTime.Now;
            }
        }
        #endregion

        #region Notification Events
        /// <summary>
        /// Works the order lookup value changed.
        /// </summary>
        /// <param name="o">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        public async void WorkOrderLookupValueChanged(object o, EventArgs e)
        {
            // Fires on every change of the work order control; a cleared or freeform value gives
            // null and nothing is loaded.
            var workOrder = this.workOrderLookup.SelectedObject as MIVATIXWorkOrder;
            if (workOrder != null)
            {
                // The query flag asks the server to include the tasks, which the defaulting below
                // reads from WorkOrderTasks.
                var endpoint = $"{workOrder.ClassApiPath}/{workOrder.Id}?mobileTMAGOForceLoadTasks=1";
                var record = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(endpoint, "GET");

                if (record != null)
                {
                    workOrder.UpdateWithEncapsulation(record);

                    // Default task if there is one
                    var workOrderTask = this.workOrderTaskLookup.SelectedObject as MIVATIXWorkOrderTask;
                    // An already chosen task is never replaced; one is filled in only when the
                    // work order has exactly one task.
                    if (workOrderTask == null && workOrder != null)
                    {
                        var workOrderTasks = workOrder.WorkOrderTasks;

                        // If work order is local
                        if (workOrder.Id < 0)
                        {
                            // For a local work order (negative Id) the single task is picked but
                            // not written to the entry, so only the control reloads.
                            if (workOrderTasks.Count == 1)
                            {
                                workOrderTask = workOrderTasks.Last();

                                this.workOrderTaskLookup.ReloadControl();
                            }
                        }
                        else
                        {
                            if (workOrderTasks.Count == 1)
                            {
                                workOrderTask = workOrderTasks.Last();
                                var pd = this.BusinessObject as MIVATIXPartDisbursement;
                                pd.OhJobCode = workOrderTask.FoCode;
                                pd.FoDescription = workOrderTask.FoDescription;
                                // Code, description and task id are set together so the task
                                // lookup and the description field show the same task after
                                // reload.
                                pd.OhWoTaskId = workOrderTask.Id;

                                this.workOrderTaskLookup.ReloadControl();
                                this.taskDescriptionField.ReloadControl();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parts the lookup value changed.
        /// </summary>
        /// <param name="o">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
		public async void PartLookupValueChanged(object o, EventArgs e)
		{
			var part = this.partLookup.SelectedObject as MIVATIXPartInventory;
			if (part != null)
			{
				var partDisbursement = this.BusinessObject as MIVATIXPartDisbursement;
				var endpoint = $"{part.ClassApiPath}/{part.Id}";
				var record = await MIVATIXApi.SharedInstance.ApiCallJsonAsync(endpoint, "GET");
				if (record != null)
				{
					// If record was found to pull values from
					part.UpdateWithEncapsulation(record);

					// Serialized part stuff
					partDisbursement.LocalPaSerialized = part.PaSerialized;
					// A serialized part is always one unit, so the quantity is forced to 1 and
					// locked; the quantity field's EnableIf also reads LocalPaSerialized.
					if (part.PaSerialized)
					{
						partDisbursement.OhQty = 1;
						this.quantityField.IsEnabled = false;
					}
					else
					{
						this.quantityField.IsEnabled = true;
					}

					// Both fields depend on LocalPaSerialized, so they reload after it changes to
					// pick up the new enable and required rules.
					this.quantityField.ReloadControl();
					this.serialNumberField.ReloadControl();

					// Account
					partDisbursement.OhCstId = part.WhCstId;
					// The account follows the part's warehouse account, overwriting any account
					// chosen before the part.
					partDisbursement.OhAcctNumber = part.CstCode;

					this.accountLookup.ReloadControl();
				}
			}
			else
			{
				// A cleared part leaves no serial or account to keep, so both are blanked.
				this.serialNumberField.Text = string.Empty;
                this.accountLookup.UpdateLabelAndText(string.Empty);
			}
		}
		#endregion
	}
}
