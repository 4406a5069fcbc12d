/*
 * Lists a static lookup's entries and hands the user's choice back to it. When the page appears,
 * it takes its title from the lookup's Langstring, asks the lookup for its available entries and
 * binds them to ResultsList. A text change repeats that fetch. LookupField must be set before the
 * page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor.DataModel;

namespace EvriDor.UI
{
    /// <summary>
    /// A page that allows a user to select an item from a MIVATIXStaticLookup
    /// </summary>
    public partial class MIVATIXStaticLookupListPage : ContentPage
    {
        public MIVATIXStaticLookup LookupField { get; set; }
        public List<MIVATIXLookupEntry> LookupResults { get; set; }

        public bool ShouldShowSearchBar { get; set; } = true;

        public MIVATIXStaticLookupListPage()
        {
            InitializeComponent();
            
            Appearing += MIVATIXTextFieldLookupListPage_Appearing;
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            // check if the selection is valid
            if (e.SelectedItem != null)
            {
                // The choice is stored first without side effects. The full update runs only after
                // the page has popped, so pushes, listeners and events fire once the lookup's own
                // page is back on top.
                LookupField.SelectFeedObject(e.SelectedItem as MIVATIXLookupEntry, false);
                await Navigation.PopAsync();
                LookupField.AfterSelectionActions();
            }
        }

        public void OnTextChanged(object sender, EventArgs e)
        {
            // The search text is not read here, so every available entry is loaded again.
            GetEntriesAndPopulate();
        }

        private void MIVATIXTextFieldLookupListPage_Appearing(object sender, EventArgs e)
        {
            if (LookupField.Langstring != null)
            {
                Title = LookupField.Langstring.Langstring;
            }

            GetEntriesAndPopulate();
        }

        public void GetEntriesAndPopulate()
        {
            SetupLookupResults();
            PopulateList();
        }

        public void SetupLookupResults()
        {
            LookupResults = LookupField.GetAvailableLookupEntries();
        }

        public void PopulateList()
        {
            ResultsList.ItemsSource = LookupResults;
        }
    }
}
