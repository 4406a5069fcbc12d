/*
 * Lists the lookup field's candidate objects so the user can tick several of them. The Appearing
 * handler and OnTextChanged both rebuild a fetch request with an empty search parameter, execute
 * it, sort the results and bind them to ResultsList. Tapping a row toggles that object in
 * LookupField's selection and reloads the rows so the check marks follow. LookupField must be set
 * before the page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvriDor.DataModel;
using System.Reflection;

namespace EvriDor.UI
{
	using System;
	using System.Reflection;
	using System.Threading.Tasks;
	using EvriDor.DataModel;
	using EvriDor.UI;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class MIVATIXMultiValueSelectListPage : ContentPage
	{
		public MIVATIXMultiValueSelectField LookupField { get; set; }
		public MIVATIXFetchRequest FetchRequest { get; set; }
		protected List<object> LookupResults { get; set; }


		public MIVATIXMultiValueSelectListPage()
		{
			this.InitializeComponent();
			this.Appearing += MIVATIXTextFieldLookupListPage_Appearing;
		}




		void OnSelection(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null)
			{
				return; //ItemSelected is called on deselection, which results in SelectedItem being set to null
			}

			var selectedObject = e.SelectedItem as MIVATIXBusinessObject;
			if ((LookupField.IsObjectSelected(selectedObject)))
			{
				LookupField.RemoveObjectFromSelection(selectedObject); 
			}
			else
			{
				LookupField.AddObjectToSelection(selectedObject);
			}
			// Clearing the highlight lets the same row be tapped again to toggle it back. This
			// raises ItemSelected with null, which the guard above ignores.
			this.ResultsList.SelectedItem = null;
			// The check-mark text comes from a dynamic binding, so the rows are reloaded to show
			// the new selection state.
			MIVATIXUtility.ReloadData(ResultsList);
		}


		private void OnTextChanged(object sender, EventArgs e)
		{
			PerformActualSearchAndPopulate();
		} 


		private void MIVATIXTextFieldLookupListPage_Appearing(object sender, EventArgs e)
		{
		

			if(LookupField.Langstring != null )
			{
				this.Title = LookupField.Langstring.Langstring;
			}
			PerformActualSearchAndPopulate();
		}

		private void SetupLookupResults()
		{

			FetchRequest = LookupField.GenerateFetchRequestWithSearchParameter(""); 
		}

		protected async Task<List<object>> PerformActualSearch()
		{
			// ExecuteRequest returns the list directly, and nothing in this method is awaited.
			LookupResults = FetchRequest.ExecuteRequest();
			if (string.IsNullOrWhiteSpace(LookupField.EntitySortFieldName))
			{
				// Sorts through reflection by the property named EntitySortFieldName, falling back
				// to the label field. If no such property exists, GetRuntimeProperty returns null
				// and the GetValue call throws.
				LookupResults = LookupResults.OrderBy(x => x.GetType().GetRuntimeProperty(LookupField.EntityLabelFieldName).GetValue(x)).ToList();
			}
			else
			{
				LookupResults = LookupResults.OrderBy(x => x.GetType().GetRuntimeProperty(LookupField.EntitySortFieldName).GetValue(x)).ToList();
			}
			return LookupResults; 
		}

		/// <summary>
		/// As async void, this method is not awaited by its callers, and its exceptions do not
		/// reach them.
		/// </summary>
		protected async void PerformActualSearchAndPopulate()
		{
			SetupLookupResults();
			await PerformActualSearch();
			PopulateList(); 
		}

		protected void PopulateList()
		{
			
			// Each row shows the bold label-field text, an optional notes line, and a 20-wide
			// column holding ✓ while IsObjectSelected holds for the item.
			this.ResultsList.ItemTemplate = new DataTemplate(() =>
				{
					var vc = new ViewCell();
					var SL = new StackLayout { Orientation = StackOrientation.Horizontal };
					var vsl = new StackLayout { Orientation = StackOrientation.Vertical }; 
					vsl.HorizontalOptions = LayoutOptions.FillAndExpand;
					var lbl = new Label { FontAttributes = FontAttributes.Bold, TextColor = MIVATIXWidgetColorPalette.DisabledTextColor };
					var lbl2 = new Label { TextColor = MIVATIXWidgetColorPalette.LabelTextColor };
					var check = new Label { FontAttributes = FontAttributes.Bold, WidthRequest = 20, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center};
					vsl.Children.Add(lbl); 
					vsl.Children.Add(lbl2);
					SL.Children.Add(vsl);
					SL.Children.Add(check); 
					SL.Padding = new Thickness(15, 10);

					vc.View = SL;

					if (string.IsNullOrWhiteSpace(LookupField.EntityLabelFieldName))
					{
						lbl.Text = "ERROR - no EntityLabelFieldName set"; 
					}
					else
					{
						lbl.SetBinding(Label.TextProperty, LookupField.EntityLabelFieldName);
					}
					if(!string.IsNullOrWhiteSpace(LookupField.EntityNotesFieldName))
					{
						lbl2.SetBinding(Label.TextProperty, LookupField.EntityNotesFieldName);
					}

					MIVATIXUtility.SetDynamicBinding(check, Label.TextProperty, (IMyselfable obj) => LookupField.IsObjectSelected(obj)? "✓" : " ");

					return vc;
				});
				
			this.ResultsList.ItemsSource = LookupResults; 
		}

		private async void DonePressed(object o, EventArgs  e)
		{
			// Only closes the page, because every tap was already applied to the field.
			await this.Navigation.PopAsync(); 
		}
	}
}
