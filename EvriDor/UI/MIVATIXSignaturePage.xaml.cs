using System;
using System.Threading.Tasks;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SignaturePad.Forms;
using EvriDor.DataModel;
using EvriDor.Misc;

namespace EvriDor.UI
{
    public partial class MIVATIXSignaturePage : ContentPage
    {
        // 6.18.17 Shim for MIVATIX Page's parent page to dictate navigation.
        // We add the screen to our page collection automatically, so this has to be differentiated somehow
        public MIVATIXBusinessObject BusinessObject { get; set; }
        public Page ParentPage { get; set; }

        // 2.13.19: Make the type settable for custom item types
        public int? CustomItemTypeId { get; set; }

        // Only one or the other will be created.
        public bool UseLinkedDocuments { get; set; } = true;

        // POC AGAIN
        public SignaturePadView SignaturePad { get; set; }

        public MIVATIXSignature Signature { get; set; }

        public event EventHandler AfterSigning;

        // Result dumping
        public TaskCompletionSource<MIVATIXSignature> CompletionSource { get; set; } = new TaskCompletionSource<MIVATIXSignature>();
        public TaskCompletionSource<byte[]> DataCompletionSource { get; set; } = new TaskCompletionSource<byte[]>();

        // 7.6.17 Hide buttons if not in modal
        public bool InModal { get; set; } = true;

        public byte[] SignatureData { get; set; }

        public bool DidFinalizeModal { get; set; } = false;

        public MIVATIXSignaturePage()
        {
            InitializeComponent();
            SignaturePad = new SignaturePadView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            container.Children.Add(SignaturePad);

            // Done and Cancel show only when the page is opened as a modal; TakeSignature also
            // pushes it as a modal.
            Appearing += delegate
            {
                DoneButton.IsVisible = InModal;
                CancelButton.IsVisible = InModal;
            };

            // Leaving the page any other way finalizes it without navigating again, so the guard
            // flag is set and later Done or Cancel calls do nothing.
            Disappearing += async delegate
            {
                // POP us only
                await FinalizeModal(null, false);
            };
        }

        public async void CancelClicked(object o, EventArgs e)
        {
            await FinalizeModal(null);
        }

        public async void DoneClicked(object o, EventArgs e)
        {
            await SaveSignature();
            await FinalizeModal(Signature);
        }

        public async Task SaveSignature()
        {
            // Forced to a white background so the PNG has no transparent background.
            ImageConstructionSettings icv = default(ImageConstructionSettings);
            // Need to hard code White here
            icv.BackgroundColor = Color.White;
            // The stream is null when nothing was drawn, and then nothing is stored.
            Stream s = await SignaturePad.GetImageStreamAsync(SignatureImageFormat.Png, icv);

            // This will null on an empty signature
            if (s != null)
            {
                // 11.23.18 Keep a reference to the signature around no matter what...
                SignatureData = await new ByteStreamReader(s).ReadUntilEndAsync();
                
                if (BusinessObject != null)
                {
                    // 2.14.18: Branch the save operation off immediately

                    if (UseLinkedDocuments)
                    {
                        // The linked document gets the PNG bytes and a file name from the local
                        // time.
                        MIVATIXLinkedDocument ld = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXLinkedDocument>();
                        BusinessObject.SetupLinkedDocumentForObject(ld);
                        ld.LdsFileName = DateTime.Now.ToString("ddMMyyyyHHmmz") + ".png";
                        ld.LdsDateUploaded = DateTime.Now;
                        ld.LdsContentType = "image/png";
                        ld.LdsDocumentType = "Image";
                        ld.LdsItemTypeId = BusinessObject.ItemTypeId; // Get back in sync with what Android does

                        // 11.23.18: Make direct reference to final image data
                        ld.FileDataToPush = this.SignatureData;
                        // Setting these properties flips the Business Object to dirty and triggers a validation check,
                        // so this is required to fix the insert/dirty loop
                        ld.SaveBusinessObject(true);
                    }
                    else
                    {
                        MIVATIXSignature sig = MIVATIXSignature.CreateBusinessObject<MIVATIXSignature>();
                        // A signature on a business object may have no meaning...
                        if (CustomItemTypeId != null)
                        {
                            sig.SigItemTypeId = CustomItemTypeId;
                        }
                        else
                            sig.SigItemTypeId = BusinessObject.ItemTypeId;
                        sig.SigItemId = BusinessObject.Id;
                        // Qualified key requirement
                        sig.Id = long.Parse(sig.SigItemTypeId.ToString() + sig.SigItemId.ToString());
                        sig.SigContentType = "image/png";
                        sig.SigWkId = MIVATIXUtility.WkId;
                        // 11.23.18: Make direct reference to final image data
                        sig.SigImage = this.SignatureData;
                        sig.SyncStatus = "1";
                        // Signature is set only here, so with linked documents DoneClicked passes
                        // null and the signature task completes with null.
                        Signature = sig;
                        sig.SaveBusinessObject(true);
                    }

                }

            }
        }

        // 7.6.13 For some reason having both pops in this task we pop too many times
        public async Task FinalizeModal(MIVATIXSignature result, bool perform_navigation_action = true)
        {
            // 6.18.17 This page can be also found on our parent's navigation stack. We need to account for this gracefully
            if (DidFinalizeModal == true) return;
            // Set before any await so a second call, for example from Disappearing during the pop,
            // returns at once.
            DidFinalizeModal = true;
            if (perform_navigation_action)
            {
                if (InModal)
                    await ParentPage.Navigation.PopModalAsync();
                else
                    await Navigation.PopAsync();
            }
            // Cancel, an empty pad or leaving the page completes the tasks with null;
            // TrySetResult ignores a task that is already complete.
            CompletionSource.TrySetResult(result);
            DataCompletionSource.TrySetResult(SignatureData);
        }

	    /// <summary>
	    /// Take a signature given an Xamarin Forms back page -- returns a byte stream so you can encypt it in the place that's calling it
	    /// </summary> 
	    public static Task<byte[]> TakeSignature(Page p)
        {
            // Pushed modally so Done and Cancel show; FinalizeModal completes the task with the
            // drawn bytes, or null when nothing was drawn or the page was left.
            MIVATIXSignaturePage tsp = new MIVATIXSignaturePage()
            {
                ParentPage = p
            };

            p.Navigation.PushModalAsync(tsp);
            return tsp.DataCompletionSource.Task;
        }
	    /// <summary>
	    /// Take a signature and link it to a MIVATIXBusinessObject
	    /// </summary>
	    /// <param name="p">Xamarin forms host page</param>
	    /// <param name="obj">The MIVATIXBusinessObject to link the signature to</param>
	    /// <param name="use_linked_documents">Use linked document architecture vs. signatures</param>
	    /// <param name="customItemTypeId">The item type of the current custom object (for subforms), otherwise if verbatim object first-party then it will fill this in itself</param>
	    /// <returns></returns>
	    public static Task<MIVATIXSignature> TakeSignatureForBusinessObject(Page p, MIVATIXBusinessObject obj, bool use_linked_documents = true, int ? customItemTypeId = null)
	    {
		    MIVATIXSignaturePage tsp = new MIVATIXSignaturePage()
		    {
			    ParentPage = p,
			    BusinessObject = obj,
			    UseLinkedDocuments = use_linked_documents,
				CustomItemTypeId = customItemTypeId
		    };

		    // The push is not awaited; the caller waits on the task, which completes on Done with
		    // a saved signature.
		    p.Navigation.PushModalAsync(tsp);
		    return tsp.CompletionSource.Task;
	    }

	    public static double LineWidth = 5.0;

    }
}
