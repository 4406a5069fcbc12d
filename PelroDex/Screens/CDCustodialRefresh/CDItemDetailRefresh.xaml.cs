/*
 * Code-behind for a tabbed detail page whose BusinessObject is a TMACDAreaItemLinkRefresh. When
 * CreateRequest is on, it either rejects the choice with an alert or assigns the current WkId as
 * inspector.
 */
#pragma warning disable CS0105 //using directive appeared previously
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor;
using EvriDor.UI;
using PelroDex;
using PelroDex.DataModel;
#pragma warning restore CS0105 //using directive appeared previously

namespace PelroDex.Screens.CDCustodialRefresh
{
	public partial class CDItemDetailRefresh : MIVATIXTabbedPage {
	
		public CDItemDetailRefresh() {
			InitializeComponent();
		}

		private void CreateRequestChecked(object o, EventArgs e) {
			TMACDAreaItemLinkRefresh link = this.BusinessObject as TMACDAreaItemLinkRefresh;
			TMACDInspectionRefresh findings = link.Inspection;

			if (link.CreateRequest) {
				// A request needs the inspection's IfmLtFk default. Without it, CreateRequest is
				// set back to false after the alert.
				if(!findings.IfmLtFk.HasValue) {
					MIVATIXUtility.DisplayAlert(this, MIVATIXUtility.Translate("iPadSystemMessages/titleError", "Error"), MIVATIXUtility.Translate("iPadSystemMessages/msgRequestTypeRequired", "The inspection form associated with this inspection does not have a default request type which is required to create a request."), "OK");
					link.CreateRequest = false;
				} else { 
					link.IrhWkId = MIVATIXUtility.WkId;
					// Puts the new IrhWkId into the inspector lookup, then reloads the control
					// after the value is set.
					lkpInspector.SelectedValue = link.IrhWkId;
					lkpInspector.ReloadControl();
				}
			}
		}
	}
}
