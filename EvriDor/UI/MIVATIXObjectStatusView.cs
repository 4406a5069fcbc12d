/*
 * Shows a business object's edit status as a toolbar item and, when tapped, lists the reasons
 * behind it. CheckStatus reads EditStatus from the container's business object and turns it into
 * the item's text and icon file name. A tap builds a plain page whose list shows the translated
 * message for that status, then any sync error, then the transient errors, and pushes it on the
 * nearest enclosing NavigationPage.
 */
using System;
using EvriDor.DataModel;
using System.Collections.Generic;
using System.Linq;

namespace EvriDor.UI
{
    // This implementation will show whether or not the record associated with a page is currently pending edits

    using Xamarin.Forms;

    public class MIVATIXObjectStatusView : ToolbarItem
    {
        public ITMABusinessObjectContainer BusinessObjectContainer { get; set; }

        public MIVATIXObjectStatusView()
        {
            // 4.18.19 this is already broken up to ITMABusinessObjectContainer
            Clicked += MIVATIXObjectStatusView_Activated;

        }

        /// <summary>
        /// Shows the edit status of the container's business object as the toolbar icon and text;
        /// with no business object the item is blank.
        /// </summary>
        public void CheckStatus()
        {
            var status = BusinessObjectContainer?.BusinessObject?.EditStatus;
            Text = status ?? "";
            // The icon name is built from the status, e.g. "pending" gives
            // status_icon_md_pending.png; no status clears the icon.
            IconImageSource = status == null ? null : "status_icon_md_" + status + ".png";
        }

        void MIVATIXObjectStatusView_Activated(object sender, EventArgs e)
        {
            // BusinessObjectContainer must be set before a tap; a tap with no business object does
            // nothing.
            var bo = BusinessObjectContainer.BusinessObject;
            if (bo != null)
            {
                var pg = MIVATIXUtility.FindContainingElement<NavigationPage>(this);
	            var mbi = new ContentPage();
	            var lv = new ListView(ListViewCachingStrategy.RecycleElement);
	            mbi.Content = lv;

	            // Uneven rows let long word-wrapped messages grow their rows.
	            lv.HasUnevenRows = true;
	            // It's all one element, really
	            lv.ItemTemplate = new DataTemplate(() =>
	            {
		            // Create views with bindings for displaying each property.
		            Label lbl = new Label
		            {
			            LineBreakMode = LineBreakMode.WordWrap,
			            Margin = new Thickness(10),
			            FontSize = 14
		            };
		            lbl.SetBinding(Label.TextProperty, "Message");

		            return new ViewCell { View = lbl };
	            });
	            // Messages keep this order: status message first, sync error only if not blank,
	            // then transient errors.
	            var lst = new List<string> {EditStatusMessageForStatus(bo.EditStatus)};

	            if (!String.IsNullOrWhiteSpace(bo.SyncErrorMessage))
		            lst.Add(bo.SyncErrorMessage);
	            
	            lst.AddRange(bo.GetTransientErrors());

	            // Each string is wrapped in ErrorListItem so the template's Message binding can
	            // read it.
	            List<ErrorListItem> messageLst = (from msg in lst
		            select new ErrorListItem() {Message = msg}).ToList();
	            lv.ItemsSource = messageLst;

	            pg.PushAsync(mbi);
            }
        }
		
        public Dictionary<string, string> EditStatusMessages
        {
            get
            {
                // A new dictionary is built on every read; each text is translated, with the
                // English fallback given beside its key.
                return new Dictionary<string, string> {
                                            {"error", MIVATIXUtility.Translate("iPadSystemMessages/msgNotResolved", "The following issue(s) need to be resolved")},
	                                            { "edit",MIVATIXUtility.Translate("iPadSystemMessages/msgCurrentlyEditing", "Record is currently being edited and is not saved or in sync with the server")},
	                                            {"pending",MIVATIXUtility.Translate("iPadSystemMessages/msgCurrentlySavedPending", "Record is currently saved but sync with the server is pending")},
	                                            { "synced", MIVATIXUtility.Translate("iPadSystemMessages/msgSavedInSync", "Record is currently saved and in sync with the server")},
	                                            {"deleted",MIVATIXUtility.Translate("iPadSystemMessages/msgPendingServerDeletion", "The record is pending deletion from the server")},
	                                            { "hydrating", MIVATIXUtility.Translate("NEED_TRANS", "Object is unhydrated")}
                                            };

            }

        }

        public string EditStatusMessageForStatus(string editStatus)
        {
            // A null, empty or whitespace status counts as edit; any other key not in the table
            // throws KeyNotFoundException.
            if (string.IsNullOrWhiteSpace(editStatus)) editStatus = "edit";
            return EditStatusMessages[editStatus];
        }

        /// <summary>
        /// Row model for the message list.
        /// </summary>
        class ErrorListItem
        {
            public string Message { get; set; }
        }
    }
}
