/*
 * Tabbed detail page for a work order history record, with handlers for contacting the requestor.
 * One dials the requestor's phone and the other opens an email screen addressed to them. Both read
 * the page's BusinessObject, which must be set before either tap acts.
 */
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using System;
using PelroDex.DataModel;
using PelroDex.Screens.WorkOrder.WorkOrder;
using Xamarin.Forms;

namespace PelroDex.Screens.WorkOrder.History
{
	public partial class DetailScreen : EvriDor.UI.MIVATIXTabbedPage
	{
		public DetailScreen()
		{
			InitializeComponent();
		}

		public void CallRequestor_Clicked( object o, EventArgs e )
		{
			// BusinessObject may not be a MIVATIXWorkOrderHistory; a failed cast gives null and the
			// tap does nothing.
			MIVATIXWorkOrderHistory workOrder = this.BusinessObject as MIVATIXWorkOrderHistory;
			if ( workOrder != null )
			{
				MIVATIXUtility.CallPhoneNumber( workOrder.WoRequestorPhone, this.phoneField );
			}
		}

		public void EmailRequestor_Clicked( object o, EventArgs e )
		{
			// This runs before the record check, so the field loses focus even when nothing else
			// happens.
			this.emailField.UnfocusEvriDor();

			MIVATIXWorkOrderHistory workOrder = this.BusinessObject as MIVATIXWorkOrderHistory;
			if ( workOrder != null )
			{
				MIVATIXEmail email = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXEmail>();
				// Only the recipient comes from the record.
				email.EmailTo = workOrder.WoRequestorEmail;

				EmailRequestorScreen screen = new EmailRequestorScreen();
				screen.BusinessObject = email;
				// The push is not awaited, so the handler returns before navigation finishes.
				this.Navigation.PushAsync( screen );
			}
		}
	}
}
