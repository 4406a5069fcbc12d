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

			// Only a new record (negative Id) gets the current technician name, or null when
			// there is none; existing records keep their stored name.
            if (reqPart.Id < 0)
            {
                reqPart.WkName = MIVATIXPersonnel.CurrentTech?.WkLastFirstName;

                // A new record starts at zero; existing records keep their stored value.
                reqPart.WoreqpaConvertedQuantity = 0.0;
            }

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
