/*
 * Lets the user review and send an email tied to a request or work order, filling its subject and
 * body from technician preference templates and checking it before saving. SetupFromTextField
 * reads template preference names from an entry, looks up each template's text and passes it to
 * InterpretTemplate. InterpretTemplate swaps every <<field>> token for a value that
 * ValueForTemplateField takes from the entry's business object. SendClicked runs the email's own
 * validation and then either shows the collected errors or saves the email and hands off to the
 * base page's send handling. Both methods expect the page's BusinessObject to be a MIVATIXEmail.
 */
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PelroDex.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
    /// <summary>
    /// Allow the tech to email the requestor.
    /// </summary>
    public partial class EmailRequestorScreen : MIVATIXDetailPage
    {
        #region Constructors

        public EmailRequestorScreen()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Before saving takes place, validate the email.
        /// </summary>
        public override void SendClicked(object o, EventArgs evtargs)
        {
            // The translated heading is the first line of the alert, and each transient validation
            // message is appended after it.
            string strError = MIVATIXUtility.Translate("iPadSystemMessages/msgMissingRequiredDataEmail", "Missing required data.");

            var email = this.BusinessObject as MIVATIXEmail;

            // Validation must run first so that HasLocalErrors and the transient error list
            // reflect the current content.
            email.PerformInternalValidation();        // validate the content of the email

            // The alert is shown only when there are local errors and at least one message to
            // list; otherwise the email is saved.
            if (email.HasLocalErrors && (email.GetTransientErrors() as ICollection<string>).Count > 0)
            {
                foreach (string strMemErr in email.GetTransientErrors())
                {
                    // Each message starts on a new line after a carriage return, e.g. "Missing
                    // required data." plus "Subject required" gives "Missing required
                    // data.\rSubject required".
                    strError += "\r";
                    strError += strMemErr;
                }

                MIVATIXUtility.DisplayAlert(this, MIVATIXUtility.Translate("iPadSystemMessages/titleErrorSaving", "Error Saving"), strError, MIVATIXUtility.OK_BUTTON_TITLE);
            }
            else
            {
                // Any earlier sync error code and message are cleared before saving so the saved
                // email does not keep a previous sync failure.
                email.SyncErrorCode = null;
                email.SyncErrorMessage = null;

                email.SaveBusinessObject(true);

                // The base handler runs only after validation passes and the save call returns;
                // the error branch never reaches it.
                base.SendClicked(o, evtargs);
            }
        }

        /// <summary>
        /// Set the email subject and body from the appropriate preferences.
        /// </summary>
        public void SetupFromTextField(MIVATIXEntry entry)
        {
            var email = this.BusinessObject as MIVATIXEmail;

            // Subject and body are set independently, and a blank preference name leaves that part
            // of the email unchanged.
            if (!String.IsNullOrWhiteSpace(entry.EmailSubjectTemplatePrefName))
            {   // use preference name tell us which template to use for the subject of the email
                var subjectTemplateTech = MIVATIXTechnicianPref.GetPreferenceByName(entry.EmailSubjectTemplatePrefName);
                // If no preference matches the name, the template is null, and InterpretTemplate
                // then sets the subject to null.
                string subjectTemplate = subjectTemplateTech?.StringValue;

                // Tokens are filled from the entry's container object, not from the email itself.
                email.EmailSubject = InterpretTemplate(subjectTemplate, entry.BusinessObjectContainer.BusinessObject);
            }

            if (!String.IsNullOrWhiteSpace(entry.EmailBodyTemplatePrefName))
            {   // use preference name tell us which template to use for the body of the email
                var bodyTemplateTech = MIVATIXTechnicianPref.GetPreferenceByName(entry.EmailBodyTemplatePrefName);
                string bodyTemplate = bodyTemplateTech?.StringValue;

                email.EmailBody = InterpretTemplate(bodyTemplate, entry.BusinessObjectContainer.BusinessObject);
            }
        }

        /// <summary>
        /// Replaces each &lt;&lt;fieldName&gt;&gt; of the template with that field's value from the
        /// object; a missing template gives null.
        /// </summary>
        public string InterpretTemplate(string template, MIVATIXBusinessObject obj)
        {
            if (template == null)
            {
                return null;
            }
            // Because of \w+, field names may hold only letters, digits and underscores, so "<<req
            // Name>>" stays as text; "Request <<transNbr>>" becomes "Request " followed by the
            // object's RecordNumberForDisplay.
            return Regex.Replace(template, "<<(\\w+)>>", m => ValueForTemplateField(m.Groups[1].Value, obj));
        }

        public string ValueForTemplateField(string fieldName, MIVATIXBusinessObject obj)
        {
            // Maps each template field to property names tried in order, and the first non-blank
            // value wins, so order sets priority; e.g. reqDate prefers the work order date over
            // the log date. Lookups are case-sensitive.
            var logKeys = new Dictionary<string, List<string>>()
            {
                {"actionreq", new List<string>(){ "LogRequest", "WoActionRequested" } },
                {"dpName", new List<string>(){ "DpName" } },
                {"reqDate", new List<string>(){ "WoRequestDate", "LogRequestDate" } },
                {"reqEmail", new List<string>(){ "LogEmail", "WoRequestorEmail" } },
                {"reqName", new List<string>(){ "LogRequestor", "WoRequestor" } },
                {"reqPhone", new List<string>(){ "LogRequestorPhone", "WoRequestorPhone" } },
                {"tagNbr", new List<string>(){ "LogTagNumber", "WoTagNumber" } },
                {"tagDesc", new List<string>(){ "LogTagDescription", "WoTagDescription" } },
                {"transNbr", new List<string>(){ "RecordNumberForDisplay" } },
                {"locationCode", new List<string>(){ "WoLocationDescription", "LogLocationDesc" } },
            };

            var req = obj as MIVATIXRequest;
            var wo = obj as MIVATIXWorkOrder;

            // Request-specific fields are handled first, and a name not matched here falls through
            // to the work order checks and then to the key map.
            if (req != null)
            {
                switch (fieldName)
                {
                    case "itemType":
                        // The display name is looked up by prefix plus id, e.g. item type id 5
                        // gives the key "ddlItemType5".
                        return MIVATIXWorkOrder.DisplayNameForId("ddlItemType" + req.LogItemTypeId);
                    case "locationType":
                        return MIVATIXWorkOrder.DisplayNameForId("ddlLocationType" + req.LogLocation);
                }

                if (fieldName.Equals("locationAddress"))
                {
                    // Building and facility objects are created with the request's ids, using 0
                    // when an id is absent, and each is read only when its id is set.
                    var building = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXBuilding>();
                    building.Id = req.LogFbId.GetValueOrDefault();
                    var facility = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXFacility>();
                    facility.Id = req.LogFdId.GetValueOrDefault();

                    bool addressFound = false;

                    if (req.LogFbId != null)
                    {
                        string address1 = building.FbAddress1;
                        string address2 = building.FbAddress2;

                        // A building address is used only when at least one street line is
                        // non-blank; otherwise the facility is tried.
                        if (!String.IsNullOrWhiteSpace(address1) || !String.IsNullOrWhiteSpace(address2))
                        {
                            // The city line always contains ", " so it is never blank; e.g. "12
                            // Main", a blank second line, Dover, DE and 19901 give "12
                            // Main\nDover, DE 19901".
                            var str = new { address1, address2, csz_line = building.FbCity + ", " + building.FbStateCode + " " + building.FbZip };
                            addressFound = true;
                            return String.Join("\n", new[] { str.address1, str.address2, str.csz_line }.Where(s => !String.IsNullOrWhiteSpace(s)));
                        }
                    }

                    // If neither the building nor the facility has a street line, the lookup
                    // continues, and since locationAddress is not in the key map the token is
                    // returned unchanged.
                    if (!addressFound && req.LogFdId != null)
                    {
                        string address1 = facility.FdAddress1;
                        string address2 = facility.FdAddress2;

                        if (!String.IsNullOrWhiteSpace(address1) || !String.IsNullOrWhiteSpace(address2))
                        {
                            var str = new { address1, address2, csz_line = facility.FdCity + ", " + facility.FdState + " " + facility.FdZip };
                            return String.Join("\n", new[] { str.address1, str.address2, str.csz_line }.Where(s => !String.IsNullOrWhiteSpace(s)));
                        }
                    }
                }
            }

            // Only itemType and locationType have work-order-specific handling, and all other
            // names use the key map for either object type.
            if (wo != null)
            {
                switch (fieldName)
                {
                    case "itemType":
                        return MIVATIXWorkOrder.DisplayNameForId("ddlItemType" + wo.WoItemTypeId);
                    case "locationType":
                        return MIVATIXWorkOrder.DisplayNameForId("ddlLocationType" + wo.WoLocation);
                }
            }

            List<string> keys;
            logKeys.TryGetValue(fieldName, out keys);

            // Unknown field names come back as the original token, so the template keeps it as
            // written.
            if (keys == null)
            {
                return "<<" + fieldName + ">>";
            }

            foreach (string key in keys)
            {
                string value = MIVATIXUtility.GetPropertyAsString(obj, key);
                if (!String.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
                else if (key == keys.Last())
                {
                    return value;
                }
            }

            // Reached only if a key list has no entries.
            return "<<BAD FIELD: " + fieldName + ">>";
        }
    }
}
