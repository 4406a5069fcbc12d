using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;
using EvriDor;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    public partial class RequiredPartDetailScreen : MIVATIXDetailPage
    {
        public RequiredPartDetailScreen()
        {
            InitializeComponent();
        }

		public void EmailRequestor_Clicked(object o, EventArgs e)
		{
			// Unfocus first so the typed address is committed to WoreqpaEmail before it is copied
			// into the email.
			emailField.UnfocusEvriDor();

            var reqPart = BusinessObject as MIVATIXWorkOrderRequiredPart;

			if (reqPart != null)
			{
				var email = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXEmail>();

				email.EmailTo = reqPart.WoreqpaEmail;

				var emailScreen = new EmailRequestorScreen();
				emailScreen.BusinessObject = email;

				Navigation.PushAsync(emailScreen);
			}
		}

        protected override void PageInitialization ()
        {
            base.PageInitialization(); 

            var reqPart = BusinessObject as MIVATIXWorkOrderRequiredPart;

            // Only a new record (negative Id) with no date yet gets today as the default; existing
            // records keep their stored date.
            if (!dateField.SelectedDateTime.HasValue && reqPart.Id < 0)
            {
                dateField.SelectedDateTime = DateTime.Now;
                reqPart.WoreqpaRequiredDate = dateField.SelectedDateTime;
            }

			// Runs on every page setup, new or existing, so the technician name is always
			// overwritten with the current technician, or null when there is none.
			reqPart.WkName = MIVATIXPersonnel.CurrentTech?.WkLastFirstName;

            // Reset to zero each time the page initializes, whatever value the record held.
            reqPart.WoreqpaConvertedQuantity = 0.0;

            techField.UpdateLabelAndText(reqPart.WkName);

            //The date field is one sided bound and stores its date internally - we need to force it to update on the current page
            dateField.ReloadControl();
        }

        /// <summary>
        /// Copies the picker value back by hand, since the date field is bound one way.
        /// </summary>
        void RequiredDateChanged(object o, EventArgs e)
        {
            (BusinessObject as MIVATIXWorkOrderRequiredPart).WoreqpaRequiredDate = dateField.SelectedDateTime;
        }
    }
}
