/*
 * Shows a pushed page that lists candidate objects for a lookup field, lets the user narrow them
 * with a search entry, and hands the chosen object back to that field. Each search runs
 * SetupLookupResults, which builds the fetch request from the entry text, then
 * PerformActualSearch, which fetches locally or remotely, sorts, filters and can prepend a "none"
 * row, then PopulateList, which builds the cell template and binds the stored results. The
 * Appearing handler runs a first search and decides whether the entry is shown, and text changes
 * are debounced before searching. Focus and data-control members mostly delegate to
 * MIVATIXFocusableControlUtil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public partial class MIVATIXTextFieldLookupListPage : MIVATIXContentPage, ITMAFocusableControl, ITMADataControl, ITMAUsesLangstring
	{
		public MIVATIXTextFieldLookupListPage()
		{
			InitializeComponent();
			// The Appearing handler dereferences LookupField, so the field must be assigned before
			// the page is shown.
			this.Appearing += MIVATIXTextFieldLookupListPage_Appearing;
		}


		ITMABusinessObjectContainer businessObjectContainer;
		public ITMABusinessObjectContainer BusinessObjectContainer { 
			get { return businessObjectContainer; } 
			// Each assignment registers this page as a data control with the new container, so the
			// value must not be null.
			set 
			{ 
				businessObjectContainer = value;
				businessObjectContainer.RegisterDataControl(this);
			}
		}
		public bool IsDataControlInitCompleted { get; set; }



		public MIVATIXTextFieldLookup LookupField { get; set; }
		public EvriDor.DataModel.MIVATIXFetchRequest FetchRequest { get; set; }
		public List<object> LookupResults { get; set; }
		// Token mitigates flooding search events with a flurry of possibly redundant traffic
		int SearchValidatedToken { get; set; }
		// Increases with each search so only the latest search stores its results
		int searchSequence;




        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;
        public EvriDor.DataModel.Expression.BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }
        public EvriDor.DataModel.Expression.BooleanOperatorExpression SkipValidationIfPredicate { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public EvriDor.DataModel.MIVATIXLangstring Langstring { get; set; }
        public Xamarin.Forms.VisualElement Next { get; set; }



		public bool ShouldShowSearchBar { get; set; } = true;
		public bool IsEnabledEvriDor { get; set; } = true;
		public ReturnType ReturnType { get; set; } = ReturnType.Done;
		public bool IsRequired { get; set; }
		public bool ShouldSuppressAutoDisable { get; set; } = true;
		public string FieldName { get; set; }

		/// <summary>
		/// A null selection is ignored. The sentinel row clears the field, and business objects may
		/// be soft-resynced first. The page is popped before AfterFeedObjectSelection runs.
		/// </summary>
		async void OnSelection(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				if (e.SelectedItem is LookupNullValue)
				{
					LookupField.SelectFeedObject(null);
				}
				else
				{
					if (LookupField.ResyncOnSelection && e.SelectedItem is DataModel.MIVATIXBusinessObject)
					{
						await (e.SelectedItem as DataModel.MIVATIXBusinessObject).SoftResync();
					}
					LookupField.SelectFeedObject(e.SelectedItem as DataModel.MIVATIXBusinessObject);
				}

				await Navigation.PopAsync();
				LookupField.AfterFeedObjectSelection(true);
			}
		}

		/// <summary>
		/// Debounce: each change stores a fresh random token and waits 400 ms, and only a handler
		/// whose token is still current searches. Typing "a" then "b" within 400 ms leaves the "a"
		/// handler seeing a replaced token, so only one search runs.
		/// </summary>
		public async void OnTextChanged(object sender, EventArgs e)
		{
			int tmp_token = MIVATIXUtility.Randomizer.Next();
			this.SearchValidatedToken = tmp_token;
			await System.Threading.Tasks.Task.Delay(400);
			if (this.SearchValidatedToken == tmp_token)
			{
				PerformActualSearchAndPopulate();
			}
		}

		void MIVATIXTextFieldLookupListPage_Appearing(object sender, EventArgs e)
		{
			if (LookupField.Langstring != null)
			{
				this.Title = LookupField.Langstring.Langstring;
			}

			SearchEntry.Focused += (s, e2) => MIVATIXFocusableControlUtil.AfterFocusActions(this);
			SearchEntry.Unfocused += (s, e2) => MIVATIXFocusableControlUtil.AfterUnfocusActions(this);

			// For local lookups PerformActualSearch reaches no await, so LookupResults is already
			// set when its count is checked below. Remote lookups always show the entry, so they
			// do not depend on it.
			PerformActualSearchAndPopulate();

			// See if we actually need a search bar here
			if (!LookupField.SearchRemoteOnly)
			{
				// With 0 or 1 local rows, counting the deselection row, the entry is hidden. One
				// item plus the "none" row makes 2, so the entry is shown.
				if (this.LookupResults == null || this.LookupResults.Count <= 1)
				{
					this.ShouldShowSearchBar = false;
				}
				else
				{
					this.ShouldShowSearchBar = true;
				}
			}
			else
			{
				this.ShouldShowSearchBar = true;
			}
			if (!ShouldShowSearchBar)
			{
				this.SearchEntry.IsVisible = false;
			}
			else
			{
				this.SearchEntry.IsVisible = true;
			}

			// In remote-only mode, nothing may be listed until text is typed unless eager loading
			// is on, so the entry gets focus at once.
			if (LookupField.SearchRemoteOnly)
			{
				SearchEntry.Focus();
			}
		}

		async void ScanButton_Activated(object sender, EventArgs e)
		{
			await MIVATIXUtility.PreventDoubleEntry(async () => await MIVATIXUtility.PerformScan(SearchEntry));
		}


		/// <summary>
		/// Must run before PerformActualSearch, which reads FetchRequest.
		/// </summary>
		public void SetupLookupResults()
		{
			this.FetchRequest = this.LookupField.GenerateFetchRequestWithSearchParameter(SearchEntry.Text);
		}

		public async System.Threading.Tasks.Task<List<object>> PerformActualSearch()
		{
			// Snapshot of this search's number; compared again before storing results.
			int tmp_sequence = ++searchSequence;
			var results = new List<object>();
			if (LookupField.SearchRemoteOnly)
			{
				// Without eager loading, a blank entry skips the remote query and leaves the
				// result list empty.
				if (LookupField.ShouldEagerLoad ||
					!String.IsNullOrWhiteSpace(SearchEntry.Text))
				{
                    searching_indicator.IsVisible = true;
                    searching_indicator.IsRunning = true;
					results = await this.FetchRequest.ExecuteRemoteRequest(
						hydrated: LookupField.NeedsHydratedSearch);
                    searching_indicator.IsVisible = false;
                    searching_indicator.IsRunning = false;
				}
			}
			else
			{
				results = FetchRequest.ExecuteRequest();
			}

			// Sorts by the sort field if one is set, else by the label field, read by reflection
			// from each object's runtime type.
			if (String.IsNullOrWhiteSpace(LookupField.EntitySortFieldName))
			{
				results = results.OrderBy(x => x.GetType()
				                          .GetRuntimeProperty(LookupField.EntityLabelFieldName)
				                          .GetValue(x)).ToList();
			}
			else
			{
				results = results.OrderBy(x => x.GetType()
										  .GetRuntimeProperty(LookupField.EntitySortFieldName)
										  .GetValue(x)).ToList();
			}

			if (LookupField.FilterByIDStringListFieldName != null)
			{
				// The ID list is a string property read from the business object of the lookup
				// field's own container.
				var id_list_string = MIVATIXUtility.GetPropertyGeneric(LookupField.BusinessObjectContainer.BusinessObject, LookupField.FilterByIDStringListFieldName) as string;
				if (id_list_string != null)
				{
					// The ID list is a comma-separated string of longs, for example "4,17,9"; any
					// entry that is not a number throws here; empty entries, such as one from a
					// trailing comma, are skipped.
					var id_list = id_list_string.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(tmpid => long.Parse(tmpid)).ToList();
					// Every result must be a MIVATIXBusinessObject at this point.
					results = results.Where(x => id_list.Contains((x as DataModel.MIVATIXBusinessObject).Id)).ToList();
				}
			}

			if (LookupField.FilterPotentialResultsFunction != null)
			{
				// The custom filter sees the already sorted and ID-filtered list and may reorder
				// it.
				results = LookupField.FilterPotentialResultsFunction.Invoke(results);
			}

			if (LookupField.IsDeselectionEnabled)
			{
				// Inserted last so the "none" row stays first and is never sorted or filtered
				// away.
				results.Insert(0, new LookupNullValue());
			}

			// If search 1 is slow and search 2 finishes first, search 2 stores its list, then
			// search 1 sees 1 != 2 and does not overwrite it; it still returns its own list.
			if (tmp_sequence == searchSequence)
			{
				this.LookupResults = results;
			}
			return results;
		}

		/// <summary>
		/// async void, so callers cannot await it; the three steps must run in this order.
		/// </summary>
		public async void PerformActualSearchAndPopulate()
		{
			SetupLookupResults();
			await PerformActualSearch();
			// PopulateList binds LookupResults rather than this search's return value, so a
			// superseded search repopulates with the newest stored list.
			PopulateList();
		}

		public void PopulateList()
		{
			// The template is rebuilt on every population, and its lambdas read LookupField
			// settings as each cell is created.
			ResultsList.ItemTemplate = new DataTemplate(() =>
			{
				var the_view_cell = new ViewCell();
				var the_stacked_layout = new StackLayout();
				the_stacked_layout.Padding = new Thickness(10, 5);

				var label = new Label
				{
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.Black,
					FontSize = 16,
					Margin = new Thickness(0, -5, 0, -5)
				};
				if (Device.RuntimePlatform == Device.iOS)
				{
					label.Margin = new Thickness(0, 2);
					label.FontSize = 18;
				}
				var notes_label = new Label
				{
					FontAttributes = FontAttributes.None,
					TextColor = MIVATIXWidgetColorPalette.EnabledTextColor,
					FontSize = 10,
					Margin = new Thickness(0, -4, 0, -2)
				};
				var label_second = new Label
				{
					FontAttributes = FontAttributes.None,
					TextColor = MIVATIXWidgetColorPalette.EnabledTextColor,
					FontSize = 10,
					Margin = new Thickness(0, -4, 0, -2)
				};

				the_stacked_layout.Children.Add(label);
				// The second label is added only when a second field is configured. The notes
				// label is always added but is bound only when a notes field is set.
				if (!String.IsNullOrWhiteSpace(LookupField.EntityLabelSecondFieldName))
				{
					the_stacked_layout.Children.Add(label_second);
				}
				the_stacked_layout.Children.Add(notes_label);
				the_view_cell.View = the_stacked_layout;

				if (String.IsNullOrWhiteSpace(LookupField.EntityLabelFieldName))
				{
					label.Text = "ERROR - no EntityLabelFieldName set";
				}
				else
				{
					// The sentinel row shows a translated remove-selection text, falling back to
					// "None", and is drawn bold italic below.
					MIVATIXUtility.SetDynamicBinding<string>(label, Label.TextProperty, o => o is MIVATIXTextFieldLookupListPage.LookupNullValue ? MIVATIXUtility.Translate("iPadSystemMessages", "msgRemoveSelection", "None") : MIVATIXUtility.GetPropertyAsString(o, LookupField.EntityLabelFieldName));
				}
				if (!String.IsNullOrWhiteSpace(LookupField.EntityLabelFieldName))
				{
					MIVATIXUtility.SetDynamicBinding<FontAttributes>(label, Label.FontAttributesProperty, o => o is MIVATIXTextFieldLookupListPage.LookupNullValue ? FontAttributes.Bold | FontAttributes.Italic : FontAttributes.Bold);
				}
				if (!String.IsNullOrWhiteSpace(LookupField.EntityLabelSecondFieldName))
				{
					MIVATIXUtility.SetDynamicBinding<string>(label_second, Label.TextProperty, o => o is MIVATIXTextFieldLookupListPage.LookupNullValue ? null : MIVATIXUtility.GetPropertyAsString(o, LookupField.EntityLabelSecondFieldName));
				}
				if (!String.IsNullOrWhiteSpace(LookupField.EntityNotesFieldName))
				{
					MIVATIXUtility.SetDynamicBinding<string>(notes_label, Label.TextProperty, o => o is MIVATIXTextFieldLookupListPage.LookupNullValue ? null : MIVATIXUtility.GetPropertyAsString(o, LookupField.EntityNotesFieldName));
				}
				return the_view_cell;
			});
			ResultsList.ItemsSource = LookupResults;
		}

		/// <summary>
		/// Focusing the entry fires the Focused handler from Appearing, which runs
		/// AfterFocusActions. When the control is disabled that step is called directly instead.
		/// Always returns true.
		/// </summary>
		public bool FocusEvriDor()
		{
			if (IsEnabledEvriDor)
			{
				this.SearchEntry.Focus();
			}
			else
			{
				MIVATIXFocusableControlUtil.AfterFocusActions(this);
			}
			return true;
		}
		public void UnfocusEvriDor()
		{
			// Unfocusing fires the Unfocused handler, which runs AfterUnfocusActions, so the
			// direct call is needed only when the entry is not focused.
			if (this.SearchEntry.IsFocused)
			{
				this.SearchEntry.Unfocus();
			}
			else
			{
				MIVATIXFocusableControlUtil.AfterUnfocusActions(this);
			}
		}

		public void PerformNextAction()
		{
			MIVATIXFocusableControlUtil.PerformNextActionDefault(this);
		}
		public void PerformGoAction()
		{
			// no-op for this control
		}
		public void PerformDoneAction()
		{
			MIVATIXFocusableControlUtil.PerformDoneActionDefault(this);
		}


		/// <summary>
		/// The copy button copies the current entry text, and the scan button is hidden while the
		/// control is disabled.
		/// </summary>
		public View GetFocusToolbar()
		{
			var copy_button = new MIVATIXVectorButton
			{
				Source = MIVATIXIconSource.COPY_WHITE,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HeightRequest = 32,
				WidthRequest = 32,
				Margin = new Thickness(8, 0, 8, 0)
			};
			copy_button.Pressed += (o, e) => MIVATIXUtility.PlatformHandler.CopyToClipboard(SearchEntry.Text);
			var scan_button = new MIVATIXVectorButton
			{
				Source = MIVATIXIconSource.BARCODE_WHITE,
				IsVisible = this.IsEnabledEvriDor,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HeightRequest = 32,
				WidthRequest = 32,
				Margin = new Thickness(8, 0, 8, 0)
			};
			scan_button.Pressed += this.ScanButton_Activated;
			var buttons = new List<View>() { copy_button, scan_button };
			return MIVATIXFocusableControlUtil.GenerateStandardFocusToolbar(this, buttons);
		}



		/// <summary>
		/// Both init phases return true without doing work, so reloading changes nothing on this
		/// page.
		/// </summary>
		public void ReloadControl()
		{
			DataControlInit();
			DataControlInitPhaseTwo();
		}

		public bool DataControlInit()
		{
			return true;
		}

		public bool DataControlInitPhaseTwo()
		{
			return true;
		}

		public void DataControlUninit()
		{
			IsDataControlInitCompleted = false;
		}

		public void ExternalChangeValueToObject(object sender, object value)
		{
		}


		/// <summary>
		/// Sentinel list row meaning "no selection"; selecting it clears the field.
		/// </summary>
		public class LookupNullValue : IMyselfable
		{
            public object Myself
            {
                get { return this; }
            }
		}

	}
}
