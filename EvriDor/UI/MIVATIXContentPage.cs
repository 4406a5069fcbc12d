using System;
using Xamarin.Forms;
using SQLite;
using EvriDor.DataModel;
using System.Threading.Tasks;

namespace EvriDor.UI
{
	[ContentProperty("InteriorContent")]
	public class MIVATIXContentPage : ContentPage, ITMAUsesLangstring
	{
		public string ScreenName { get; set; }
		public int RelativeTabPosition { get; set; }
		public string ControlName { get; set; }
		public MIVATIXLangstring Langstring { get; set; }
		public MIVATIXDbConnection Ctx { get; set; }

		public Xamarin.Forms.Grid MainGrid { get; set; }
        public ContentView ContentContainer { get; set; }

        /// <summary>
        /// The page's content is a grid of the interior content above the focus toolbar, which
        /// stays hidden until a field takes it.
        /// </summary>
        public MIVATIXContentPage()
        {
            MainGrid = new Grid { RowSpacing = 0 };
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ContentContainer = new ContentView();
            FocusToolbarContainer = new ContentView { IsVisible = false };
            MainGrid.Children.Add(ContentContainer, 0, 0);
            MainGrid.Children.Add(FocusToolbarContainer, 0, 1);
            Content = MainGrid;
            Appearing += MIVATIXContentPage_Appearing;
        }

        public View InteriorContent
        {
            set
            {
                ContentContainer.Content = value;
            }
            get
            {
                return ContentContainer.Content;
            }
        }

        public ContentView FocusToolbarContainer { get; set; }
        public object ToolbarOwner { get; set; }

		private int ExtraToolbarUsers = 0;
        /// <summary>
        /// Returns null if the same owner asks again, so callers must treat null as "already held";
        /// the counter is not bumped in that case.
        /// </summary>
        public ContentView TakeToolbar(object owner)
        {
            if (ToolbarOwner == owner)
            {
                return null;
            }
            ToolbarOwner = owner;
            ExtraToolbarUsers++;
            FocusToolbarContainer.IsVisible = true;
            return FocusToolbarContainer;
        }

        /// <summary>
        /// Each release drops one use, and the toolbar hides once the count reaches zero or force
        /// is set. Extra releases are clamped back to zero.
        /// </summary>
        public void ReleaseToolbar(bool force = false)
        {
            ExtraToolbarUsers--;
            if (ExtraToolbarUsers <= 0 || force)
            {
                ExtraToolbarUsers = 0;
                FocusToolbarContainer.IsVisible = false;
                ToolbarOwner = null;
            }
        }

		protected virtual void OnXamlLoaded()
		{
            MIVATIXUtility.ComponentTreeIterate(Content, v =>
			{
				if (v is MIVATIXLabel t)
				{
					t.TryTranslate();
				}
			});
		}

		/// <summary>
		/// Translating the whole tree on every added child repeats work but makes sure labels added
		/// later are covered.
		/// </summary>
		protected override void OnChildAdded(Element child)
		{
			base.OnChildAdded(child);
			OnXamlLoaded();
		}

		private bool firstTimeAppearing = true;
        private bool isPageInitialized = false;

        /// <summary>
        /// Order on each appearance: first time, InitializePage then PageWillAppearFirstTime;
        /// later, PageWillReappear. PageWillAppear runs last in both cases.
        /// </summary>
        private void MIVATIXContentPage_Appearing(object sender, EventArgs e)
        {
            if (firstTimeAppearing)
            {
                firstTimeAppearing = false;
                InitializePage();
                PageWillAppearFirstTime();
            }
            else
            {
                PageWillReappear();
            }
            PageWillAppear();
            // About a second after each appearance, multiline entries are marked ReadyForText on
            // the main thread, since UI elements must only be touched there.
            Task.Run(async () => 
            {
                await Task.Delay(1000);
                Device.BeginInvokeOnMainThread(() =>
                {
                    MIVATIXUtility.ComponentTreeIterate(this, elem =>
                    {
                        if (elem is MIVATIXMultilineEntry tmae)
                        {
                            tmae.ReadyForText = true;
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Guarded, so PageInitialization and PageDidLoad run at most once even if called directly
        /// before the page first appears.
        /// </summary>
        public void InitializePage()
        {   
            if (isPageInitialized)
            {
                return;
            }
            PageInitialization();
            isPageInitialized = true;
            PageDidLoad();
        }


        protected virtual void PageInitialization()
        {
            Ctx = MIVATIXUtility.SharedDbConnection;
        }

		private MIVATIXBusinessObject businessObject;

        /// <summary>
        /// Business object that is being viewed. May not be present.
        /// </summary>
        /// <value>The business object.</value>
        public virtual MIVATIXBusinessObject BusinessObject
        {
            get
            {
                return businessObject;
            }
            set
            {
                businessObject = value;
                AfterBusinessObjectAssignment();
            }
        }

        public virtual void AfterBusinessObjectAssignment()
        {

        }


        /// <summary>
        /// Function called when the page is ready to be displayed internally--that is, not once per navigator navigation push, but rather, just once period.
        /// </summary>
        public virtual void PageDidLoad()
        {

        }

        /// <summary>
        /// Function called when the page is ready to be displayed.
        /// </summary>
        public virtual void PageWillAppear()
        {

        }

        /// <summary>
        /// Function called before PageWillAppear, but only the first time the page appears.
        /// </summary>
        public virtual void PageWillAppearFirstTime()
        {

        }

        /// <summary>
        /// Function called before PageWillAppear, but only if the screen isn't new (a Navigation.Pop or similar was called).
        /// </summary>
        public virtual void PageWillReappear()
        {

        }

		/// <summary>
		/// Dismiss is reached even if action throws, so the modal does not stay shown.
		/// </summary>
		public virtual Task DoSpinner(string message, Func<Task> action) 
		{
			return MIVATIXMessageModalPage.WithModalMessage(this, message, action);
		}

		public virtual Task PreventDoubleEntry(Func<Task> action)
		{
			return MIVATIXUtility.PreventDoubleEntry(action);
		}

		/// <summary>
		/// The Action runs on a worker thread, so it must not touch UI elements directly.
		/// </summary>
		public virtual Task DoSpinner(string message, Action action) 
		{
			return MIVATIXMessageModalPage.WithModalMessage(this, message, () => Task.Run(action));
		}
    }
}
