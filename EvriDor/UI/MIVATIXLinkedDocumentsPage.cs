/*
 * Lists the documents linked to the page's business object and opens the matching link when one is
 * tapped. The list is fetched again each time the page appears. An empty result replaces the
 * content with a message label; otherwise the list gets its template, a single tap handler and the
 * fetched items.
 */
using System;
using Xamarin.Forms;
using EvriDor.DataModel;
using System.Linq;
using System.Collections.Generic;

namespace EvriDor.UI
{
    public class MIVATIXLinkedDocumentsPage : MIVATIXDetailPage
    {
        public MIVATIXLinkedDocumentsPage()
        {
            this.Title = "Linked Documents";
            
            // RecycleElement reuses cells while scrolling, which works with the plain TextCell
            // template set later.
            this.DocumentListView = new ListView(ListViewCachingStrategy.RecycleElement);
            this.Content = DocumentListView;


            NoDocumentsLabel = new MIVATIXLabel();
            NoDocumentsLabel.Text = "No linked documents found.";
            NoDocumentsLabel.ScreenName = "NEED_TRANS";
            NoDocumentsLabel.ControlName = "NEED_TRANS";

            this.Appearing += MIVATIXLinkedDocumentsPage_Appearing;
        }

        public MIVATIXLabel NoDocumentsLabel
        {
            get;
            set;
        }

        public ListView DocumentListView { get; set; }

        public IEnumerable<MIVATIXLinkedDocument> Documents { get; set; }

        private async void MIVATIXLinkedDocumentsPage_Appearing(object sender, EventArgs e)
        {
            Documents = await BusinessObject.GetLinkedDocuments();
            
            // Count() walks the whole sequence; zero items shows NoDocumentsLabel in place of the
            // list.
            if (Documents.Count() == 0)
            {
                Content = NoDocumentsLabel;
            }
            else
            {
                Content = DocumentListView;

                DocumentListView.ItemTemplate = new DataTemplate(() =>
                {
                    var textCell = new TextCell();
                    // The sample instance only supplies property names to nameof; each cell binds
                    // the file name as text and the remarks as detail.
                    var sample = new MIVATIXLinkedDocument();
                    textCell.SetBinding(TextCell.TextProperty, nameof(sample.LdsFileName));
                    textCell.SetBinding(TextCell.DetailProperty, nameof(sample.LdsRemarks));
                    return textCell;
                });

                // Removing before adding keeps exactly one tap handler, however many times the
                // page appears.
                DocumentListView.ItemTapped -= DocumentListView_ItemTapped;
                DocumentListView.ItemTapped += DocumentListView_ItemTapped;
                DocumentListView.ItemsSource = Documents;
            }
        }

        private void DocumentListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var doc = e.Item as MIVATIXLinkedDocument;
            // LdsUrl wins, and LdsDocumentUrl is used only when it is blank. A tap with neither
            // URL, or with a link that is not an absolute URI, does nothing.
            string link = doc.LdsUrl;
            if (string.IsNullOrWhiteSpace (link))
            {
                link = doc.LdsDocumentUrl;
            }
            Uri uri;
            if (!string.IsNullOrWhiteSpace(link) && Uri.TryCreate(link, UriKind.Absolute, out uri))
            {
                Device.OpenUri(uri);
            }
        }
    }
}
