/*
 * Builds the page and gives its list view a callback that stamps the current local time onto any
 * work order task comment passed to it.
 */
using EvriDor.DataModel;
using EvriDor.UI;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelroDex.Screens.WorkOrder.WorkOrder.Task
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsTab : MIVATIXListingPage
    {
        public CommentsTab()
        {
            InitializeComponent();
            ListingView.PostInsertionModificationAction = (MIVATIXBusinessObject obj) => {
                // Null or objects of any other type fail the cast and are left unchanged.
                var comment = obj as DataModel.MIVATIXWorkOrderTaskComment;
                if (comment != null)
                    comment.WotLastDate = DateTime.Now;
            };
        }
    }
}
