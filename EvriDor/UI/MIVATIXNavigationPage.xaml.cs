using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvriDor.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvriDor.UI
{
	// 2.26.19 mBridge 2 updates
	// This is now coded similarly to how we did in on mBridge, mimicking Android (version 3) navigation
	
	public partial class MIVATIXNavigationPage : MIVATIXContentPage
	{
		// Singleton item...
		public static NavigationPage SharedNavigationPage { get; set; }
		
		/// <summary>
		/// Set by RunNavigation and read by the Done toolbar item and the mGOHome branch, so both
		/// close the modal from whichever page opened it.
		/// </summary>
		private static Page PresentingPage { get; set; }

		/// <summary>
		/// Builds one shared NavigationPage with a Done toolbar item; RunNavigation reuses it, so
		/// this must run before the first RunNavigation call.
		/// </summary>
		public static void SetupNavigation(List<MIVATIXNavigationItem> navitems)
		{
			// This needs to be set up on the first invokeOnMain thread, lest we get into the situation on Android
			// where it gets added to a shared background thread.
			var pg = new MIVATIXNavigationPage();
			pg.NavigationItems = navitems;
			var navbar = new NavigationPage(pg);
			var tbi = new ToolbarItem();
			tbi.Text = MIVATIXUtility.DONE_BUTTON_TITLE;
			tbi.Clicked += DoneButton_Clicked;
			navbar.ToolbarItems.Add(tbi);
			pg.Title = "Home";
			MIVATIXNavigationPage.SharedNavigationPage = navbar;

		}

		/// <summary>
		/// Every page on the shared stack gets the new presenting page as its ParentPage before the
		/// stack is shown again, so later item taps close the modal from the right page.
		/// </summary>
		public static async Task RunNavigation(Page presentingPage)
		{
			PresentingPage = presentingPage;
			var navbar = SharedNavigationPage;
			var tmanav = navbar.CurrentPage as MIVATIXNavigationPage;
			// Starts at the current page and climbs ParentNavigationPage links up to the root, so
			// nested levels are covered.
			while (tmanav != null)
			{
				tmanav.ParentPage = presentingPage;
				tmanav = tmanav.ParentNavigationPage;
			}
			// Returns the reused stack to the root menu without animation before it is shown again
			// as a modal.
			if (navbar != null)
				await navbar.PopToRootAsync(false);
			await presentingPage.Navigation.PushModalAsync(navbar);
		}

		private static void DoneButton_Clicked(object sender, EventArgs e)
		{
			// Closes the whole menu modal from the page that opened it, not from the menu page.
			PresentingPage.Navigation.PopModalAsync();
		}

		public List<MIVATIXNavigationItem> NavigationItems { get; set; }
		/// <summary>
		/// Hidden items are filtered out here, so the list only offers items with IsPermitted set;
		/// a null NavigationItems gives a null source.
		/// </summary>
		List<MIVATIXNavigationItem> VisibleNavigationItems => NavigationItems?.Where(itm => itm.IsPermitted)?.ToList();

		public Page ParentPage { get; set; }
		public MIVATIXNavigationPage ParentNavigationPage { get; set; }

		public MIVATIXNavigationPage()
		{
			InitializeComponent();
			// If we are nested it's really easy because we set the NavigationItems anyways
			Appearing += MIVATIXNavigationPage_Appearing;
			// The item template and source are set in Appearing, not here, so items assigned after
			// construction still show.
			NavigationListView.ItemTapped += NavigationListView_ItemTapped;
		}

		/// <summary>
		/// Rebuilds the template and the source on every appearance, so a change to NavigationItems
		/// or to permissions shows when the page is shown again.
		/// </summary>
		private void MIVATIXNavigationPage_Appearing(object sender, EventArgs e)
		{
			// The reasoning is this: MIVATIXNavigationPage should only be nested on new levels
			// But if this happens, then we don't have to inherit from MIVATIXNavigationPage,
			// so we can just change the list (since it sets up itself around the appearing event)
			// and never have to reload the navigation pages

            NavigationListView.ItemTemplate = new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();

                // The 2-unit rows above and below pad the 36-unit content row; the 2:8:1 star
                // columns give icon, title and arrow about 18%, 73% and 9% of the width.
                Grid grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength (2, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength (36, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength (2, GridUnitType.Absolute) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength (2, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength (8, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                    }
                };
                grid.RowSpacing = 0;

                Image icon = new Image
                {
                    HeightRequest = 40,
                    VerticalOptions = LayoutOptions.Center
                };

                icon.SetBinding(Image.SourceProperty, "NavImage");
                icon.Aspect = Aspect.AspectFit;

                grid.Children.Add(icon, 0, 1);

                Label name = new Label
                {
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                name.SetBinding(Label.TextProperty, "TranslatedTitle");
                grid.Children.Add(name, 1, 1);

                Label hasSubItems = new Label
                {
                    Text = ">",
                    FontSize = 18,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                // This label is bound but never added to the grid, so only the arrow image in
                // column 2 shows sub-items.
                hasSubItems.SetBinding(Label.IsVisibleProperty, "HasSubItems");

				Image hasSubItemsImage = new Image();
				hasSubItemsImage.Source = ImageSource.FromFile("arrow_gray_next1.png");
				hasSubItemsImage.SetBinding(Image.IsVisibleProperty, "HasSubItems");
				grid.Children.Add(hasSubItemsImage, 2, 1);
					
                cell.View = grid;

                return cell;
            });

            NavigationListView.ItemsSource = VisibleNavigationItems;
			NavigationListView.SeparatorVisibility = SeparatorVisibility.None;
		}

		async void NavigationListView_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var nv = e.Item as MIVATIXNavigationItem;
			await ActivateItem(nv);
		}

		/// <summary>
		/// Each tap either runs a click action, opens a page of a given type, or opens a new menu
		/// level with the item's SubItems.
		/// </summary>
		async Task ActivateItem(MIVATIXNavigationItem item)
		{
			// THe bottleneck...
			await PreventDoubleEntry(async () =>
			{
				// Well, since it is in the parent's stack, we still need to look at what
				// it's parents stack is. This could just be handled by changing the parent variable of the child
				// We need to launch a new page
	
				if (item.ClickAction != null)
				{
					// The menu modal is closed before the click action runs, so the action gets
					// the parent page without the menu on top.
					await ParentPage.Navigation.PopModalAsync();
					item.ClickAction(ParentPage, item);
				}
				else if (item.PageType != null)
				{
					// Unlocks all business objects before a new screen is created.
					MIVATIXUtility.BackgroundQueue.UnlockAllBusinessObjects();
					// PageType needs a public parameterless constructor; if it does not make a
					// Page, pgenum is null.
					var pgenum = Activator.CreateInstance(item.PageType) as Page;
					// if it is a legacy page shell there is a facility for menu access permissions
					var v = pgenum as ITMAPageShell;
					if (v != null)
						v.MenuAccessPermissions = item.MenuAccessPermissions;
					await ParentPage.Navigation.PopModalAsync();
					await ParentPage.Navigation.PushAsync(pgenum);
				}
				else
				{
					// For now, at least, each navigation goes to a new level...
					// but we know the item always has sub items
					var inav = new MIVATIXNavigationPage();
					inav.ParentNavigationPage = this;
					inav.ParentPage = ParentPage;
					inav.NavigationItems = item.SubItems;
					inav.Title = item.Title;
					// mGOHome is never pushed as a new level; it closes the menu modal from the
					// presenting page instead, so the user lands back on that page.
					if (item.ScreenName == "mGOHome")
					{
                        // Weird implementation detail...We don't put mGOHome into the stack, which would be bad news and cause an endless loop.
						// This only happens once and only on the most top-most navigation page.
						// But because we removed the need for iOS to have a platform implementation of reverting back to
						// the screens blocked by modality...We have to do this climb ourselves
						// Also, this code has the effect of getting rid of the old stack and assuming the new one for go back
						// Part of this is because we are changing the root and the screens are maintained in two separate states.
						await PresentingPage.Navigation.PopModalAsync();
					}
					else
						await Navigation.PushAsync(inav);
					return;
				}			
			});
		}


	}
}
