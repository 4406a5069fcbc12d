/*
 * Shows the image documents linked to the page's business object as a three-column grid of
 * tappable photos, and lets the user add one from the photo library or the camera. The constructor
 * builds the layout once. Each time the page is about to appear, RefreshData fetches the linked
 * documents, keeps those with an image content type, rebuilds Photos and the grid rows, and hands
 * placement to SetUpGrid. A new photo goes through ProcessNewImage, which saves it as a linked
 * document and then calls RefreshData again. Photos is shared by RefreshData, SetUpGrid and the
 * tap handler, which looks the tapped image up in it to open a zoomable view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using Xamarin.Forms.Xaml;

using Plugin.Permissions.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;


using EvriDor.DataModel;

namespace EvriDor.UI
{
    public class MIVATIXLinkedPhotosPage : MIVATIXDetailPage
    {
        private Label DefaultLabel { get; set; }
        private MIVATIXButton TakePhotoButton { get; set; }
        private MIVATIXButton PhotoLibraryButton { get; set; }
        private ScrollView GridScrollView { get; set; }
        private Grid PhotoGrid { get; set; }
        private StackLayout ContentStack { get; set; }
        private StackLayout MainStack { get; set; }
        private StackLayout ButtonStack { get; set; }
        /// <summary>
        /// The image documents from the latest refresh, in the order they fill the grid.
        /// </summary>
        private IList<MIVATIXLinkedDocument> LinkedDocs { get; set; }
        /// <summary>
        /// Pairs each grid image with its document's file name; rebuilt on every refresh and
        /// searched by the tap handler.
        /// </summary>
        private IList<Tuple<Image, String>> Photos { get; set; }

        /// <summary>
        /// When set, edit mode is read from this container rather than from the page itself.
        /// </summary>
        private ITMABusinessObjectContainer CopyEditModeFrom { get; set; }

        /// <summary>
        /// Camera use needs both a camera on the device and edit mode.
        /// </summary>
        private bool CanTakePhoto
        {
            get
            {
                return MIVATIXUtility.IsCameraAvailable && IsEditMode;
            }
        }

        /// <summary>
        /// The getter follows CopyEditModeFrom when it is set, but the setter always writes the
        /// base value, so while CopyEditModeFrom is set an assignment does not change what this
        /// property returns.
        /// </summary>
        public override bool IsEditMode
        {
            get
            {
                return CopyEditModeFrom != null ? CopyEditModeFrom.IsEditMode : base.IsEditMode;
            }
            set
            {
                base.IsEditMode = value;
            }
        }

        public MIVATIXLinkedPhotosPage()
        {
            RecreateUserInterface();
        }

        /// <summary>
        /// Builds every control once; RefreshData and ShowBlankPage later only change visibility,
        /// layout options and grid contents. The tree is ContentStack holding MainStack, which
        /// holds the button row, the status label and the scrolling photo grid.
        /// </summary>
        void RecreateUserInterface()
        {
            this.Title = "Linked Photos";

            ContentStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            ButtonStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand, 
            };

            PhotoLibraryButton = new MIVATIXButton
            {
                BackgroundColor = Color.FromHex("#FCFCFC"),
                TextColor = MIVATIXWidgetColorPalette.PRIMARY_BLUE, 
                Text = MIVATIXUtility.Translate("iPadSystemButtons", "btnPhotoFromLibrary", "Library"),
                HorizontalOptions = LayoutOptions.StartAndExpand, 
                Margin = new Thickness(60, 10)
            };
            PhotoLibraryButton.Clicked += PhotoLibraryButton_Clicked;
            TakePhotoButton = new MIVATIXButton
            {
                BackgroundColor = Color.FromHex("#FCFCFC"),
                TextColor = MIVATIXWidgetColorPalette.PRIMARY_BLUE,
                Text = MIVATIXUtility.Translate("iPadSystemButtons", "btnTakePhoto", "Take Photo"), 
                HorizontalOptions = LayoutOptions.EndAndExpand, 
                Margin = new Thickness(60, 10)
            };           
            TakePhotoButton.Clicked += TakePhotoButton_Clicked;

            MainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            // Shows the loading text until a refresh finds images, and later the empty message
            // from ShowBlankPage.
            DefaultLabel = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand, 
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = MIVATIXUtility.Translate("iPadSystemMessages", "msgLoading", "Loading...")
            };

            GridScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Hidden until RefreshData has filled it.
            PhotoGrid = new Grid
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                Padding = 5
            };
            // Starts with a single star-sized row that RefreshData replaces with fixed 200-unit
            // rows; the three equal star columns give three photos per row.
            PhotoGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            PhotoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.3, GridUnitType.Star) });
            PhotoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.3, GridUnitType.Star) });
            PhotoGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.3, GridUnitType.Star) });


            GridScrollView.Content = PhotoGrid;

            ButtonStack.Children.Add(PhotoLibraryButton);
            ButtonStack.Children.Add(TakePhotoButton);
            MainStack.Children.Add(ButtonStack);
            MainStack.Children.Add(DefaultLabel);
            MainStack.Children.Add(GridScrollView);
			ContentStack.Children.Add(MainStack);
			Content = ContentStack;
        }

        /// <summary>
        /// Turns a picked or captured file into a new local linked document for BusinessObject,
        /// saves it and reloads the grid. A null file, as when the user cancels, does nothing.
        /// </summary>
        async Task ProcessNewImage(MediaFile file)
        {
            if (file == null)
                return; 

            var newImage = new MIVATIXLinkedDocument();
            newImage.Id = MIVATIXUtility.GenerateLocalKey();
            BusinessObject.SetupLinkedDocumentForObject(newImage);
            newImage.LdsContentType = "image/jpeg";
            // Copies the whole picture into memory so its bytes stay on the document as
            // FileDataToPush.
            MemoryStream memoryStream = new MemoryStream();
            file.GetStream().CopyTo(memoryStream);
            newImage.FileDataToPush = memoryStream.ToArray();
            // The name is built from the current local time as day, month, four-digit year, hour,
            // minute and UTC offset hours, so two photos saved in the same minute get the same
            // name.
            newImage.LdsFileName = string.Format("{0:ddMMyyyyHHmmz}.jpg", DateTime.Now);
            newImage.LdsDateUploaded = DateTime.Now;
            
            // The document type is set by the IsRPGo and IsRefresh flags, with different casing;
            // if neither is set it keeps whatever SetupLinkedDocumentForObject gave it.
            if (MIVATIXUtility.IsRPGo)
            {
                newImage.LdsDocumentType = "image";
            }

            if (MIVATIXUtility.IsRefresh) 
            {
                newImage.LdsDocumentType = "Image";
            }

            newImage.HasChanges = true;
            newImage.SaveBusinessObject(true);

            // If the bytes are still attached after saving, waits ten seconds before reloading the
            // list.
            if (newImage.FileDataToPush != null)
            {
                await Task.Delay(10000);
            }

            await RefreshData();
        }

        /// <summary>
        /// Needs storage permission, otherwise the tap does nothing; the picked photo is requested
        /// at small size with compression quality 90.
        /// </summary>
        async void PhotoLibraryButton_Clicked(object sender, EventArgs e)
        {
            if (await MIVATIXUtility.HavePermission(Permission.Storage))
            {
                MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Small, 
                    CompressionQuality = 90
                });
                await ProcessNewImage(file);
              }
        }

        /// <summary>
        /// Checks camera and storage permission one after the other; both are asked for even when
        /// the first is refused.
        /// </summary>
        async void TakePhotoButton_Clicked(object sender, EventArgs e)
        {
            bool cameraAccess = await MIVATIXUtility.HavePermission(Permission.Camera);
            bool photoAccess = await MIVATIXUtility.HavePermission(Permission.Storage); 

            // we only get to take a photo if we have both camera and storage permissions
            if (cameraAccess && photoAccess)
            {
                // The Directory and Name options are passed to the media plugin for the captured
                // file.
                MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Sample", 
                        Name = "test.jpg", 
                        PhotoSize = PhotoSize.Small, 
                        CompressionQuality = 90
                    });

                if (file == null)
                {
                    return; 
                }

                await ProcessNewImage(file); 

            }
        }


        /// <summary>
        /// The refresh runs on the main thread because it changes controls; a refresh that finds no
        /// image documents switches to the empty state.
        /// </summary>
        public override void PageWillAppear()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!await RefreshData())
                {
                    ShowBlankPage();
                }
            });

        }

        /// <summary>
        /// Sets the button states, loads the image documents and rebuilds Photos and the grid.
        /// Returns false when there are none, leaving Photos and the grid as they were, and true
        /// once the grid is shown.
        /// </summary>
        async Task<bool> RefreshData()
        {
            // enable/disable some buttons depending on edit modes..
            var shouldEnableLibraryFunctions = this.IsEditMode;
            var shouldEnableCameraFunctions = this.CanTakePhoto;
            this.TakePhotoButton.IsEnabled = this.CanTakePhoto;
            this.PhotoLibraryButton.IsEnabled = shouldEnableLibraryFunctions;

            // CanTakePhoto already implies edit mode, so this block sets the same values as the
            // two lines above: with edit mode off both buttons are disabled, with it on the
            // library is enabled and the camera follows camera availability.
            if (shouldEnableCameraFunctions)
            {
                this.TakePhotoButton.IsEnabled = true;
                this.PhotoLibraryButton.IsEnabled = true;
            }

            var linkedDocs = (await BusinessObject.GetLinkedDocuments()).Where((MIVATIXLinkedDocument doc) =>
            {
                // Keeps documents whose content type is exactly image before the slash: image/jpeg
                // passes, a null type becomes the empty string and fails, and Image/png fails
                // because the comparison is case-sensitive.
                var type = (doc.LdsContentType ?? "").Split('/')[0];
                return type.Equals("image"); 
            });

            if (linkedDocs.Count() == 0)
            {
                return false; 
            }

            // Undoes the centring that ShowBlankPage applies.
            this.MainStack.VerticalOptions = LayoutOptions.StartAndExpand;
            this.MainStack.HorizontalOptions = LayoutOptions.StartAndExpand;

            this.Photos = new List<Tuple<Image, String>>();
            this.LinkedDocs = new List<MIVATIXLinkedDocument>();
            this.LinkedDocs = linkedDocs.ToList();

            // Calculate how many rows of photos we need to display 3 photos per row
            double rows = Math.Ceiling((double)LinkedDocs.Count() / 3);
            // The row collection is replaced so rows from an earlier refresh do not remain.
            // Example: 7 documents give ceil(7 / 3) = 3 rows of 200 units, the last holding one
            // photo.
            PhotoGrid.RowDefinitions = new RowDefinitionCollection();

            for (int i = 0; i < rows; i++)
            {
                PhotoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) }); 
            }

            foreach (var ldoc in LinkedDocs)
            {
                var image = new Image();

                // A document without a URL is shown from its in-memory bytes, so FileDataToPush
                // must hold the picture; the factory makes a fresh MemoryStream each time the
                // source is read.
                if (ldoc.LdsDocumentUrl == null)
                {
                    ImageSource source = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(ldoc.FileDataToPush);
                    });
                    image.Source = source;
                }
                else
                {
                    // A URL that is not absolute and well formed leaves the image empty.
                    Uri uri;
                    if (Uri.TryCreate(ldoc.LdsDocumentUrl, UriKind.Absolute, out uri))
                    {
                        image.Source = new UriImageSource() { Uri = uri };
                    }
                }

                // Photos keeps the order of LinkedDocs, which is the order SetUpGrid places them
                // in.
                Photos.Add(new Tuple<Image, string>(image, ldoc.LdsFileName));
            }

            SetUpGrid();
            DefaultLabel.IsVisible = false;
            PhotoGrid.IsVisible = true;

            return true;
        }

        /// <summary>
        /// Places Photos in reading order across three columns: x runs 0, 1, 2 and then wraps to 0
        /// on the next row. Example: the fourth photo (i = 3) lands in column 0, row 1. Each image
        /// gets its own tap recognizer bound to OnTapped.
        /// </summary>
        private void SetUpGrid()
        {
            int x = 0;
            int y = 0; 

            // Photos is made anew on each refresh, so the images the last refresh placed are taken out.
            PhotoGrid.Children.Clear();

            for (int i = 0; i < Photos.Count; i++)
            {
                Image image = Photos[i].Item1; 

                image.HorizontalOptions = LayoutOptions.FillAndExpand;
                image.VerticalOptions = LayoutOptions.FillAndExpand;
                // AspectFill crops each picture to fill its 200-unit cell.
                image.Aspect = Aspect.AspectFill;

                PhotoGrid.Children.Add(image, x, y);

                var tapRecognizer = new TapGestureRecognizer();
                tapRecognizer.Tapped += OnTapped; 
                image.GestureRecognizers.Add(tapRecognizer);

                if (x == 2)
                {
                    x = 0;
                    y++;
                }
                else
                {
                    x++; 
                }
            }
        }

        /// <summary>
        /// The sender is the tapped Image; the Photos entry holding that same Image supplies the
        /// image and file name to the zoomable photo screen pushed on the navigation stack.
        /// </summary>
        async void OnTapped(object o, EventArgs e)
        {
            Image image = o as Image;

            var photo = Photos.First((Tuple<Image, string> img) => img.Item1 == image);
            var page = new ZoomablePhotoScreen(new MIVATIXZoomablePhoto(photo));
            await Navigation.PushAsync(page);
        }

        /// <summary>
        /// Empty state: hides the grid, centres the main stack and replaces the loading text with
        /// the empty message; the buttons keep the states RefreshData gave them.
        /// </summary>
        void ShowBlankPage()
        {
            PhotoGrid.IsVisible = false;
            MainStack.VerticalOptions = LayoutOptions.CenterAndExpand;
            MainStack.HorizontalOptions = LayoutOptions.CenterAndExpand;

            DefaultLabel.IsVisible = true;
            DefaultLabel.Text = "No Images to Display";         
        }  

    }
}
