/*
 * Displays a Xamarin.Forms Image on Android in a native ImageView whose bitmap this renderer
 * decodes itself, picking a loader by source type; URI sources are fetched with a GET call through
 * MIVATIXApi's shared instance. A new element or a Source change triggers a reload, and an Aspect
 * change maps to an ImageView scale type. During a load the Image's non-public IsLoading key is
 * set through reflection. A finished load is shown only if the element still has the same source
 * and the renderer is not disposed, and disposal recycles the bitmap on display.
 */
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;
using EvriDor;
using System.IO;
using Android.Runtime;
using EvriDor.Droid.Renderers;

namespace EvriDor.Droid.Renderers
{
	/// <summary>
	/// Android renderer for Image that loads the bitmap itself, so web images can be fetched
	/// through the signed-in MIVATIXApi connection.
	/// </summary>
	public class MIVATIXImageRenderer : ViewRenderer<Image, ImageView>
	{
		public MIVATIXImageRenderer(Context context) : base(context)
		{
		}

		/// <summary>
		/// Set on the first Dispose call and checked after the load's await, so a late result never
		/// reaches a disposed control.
		/// </summary>
		bool isDisposed;

		protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
		{
			base.OnElementChanged(e);

			if (Control == null)
			{
				var imageView = new ImageView(Context);
				SetNativeControl(imageView);
			}

			// Passing the old element lets UpdateBitmap skip the reload when the new element's
			// source equals the old one's.
			UpdateBitmap(e.OldElement);
			UpdateAspect();
		}

		protected override void OnElementPropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(o, e);

			if (e.PropertyName == Image.SourceProperty.PropertyName)
			{
				UpdateBitmap();
			}
			else if (e.PropertyName == Image.AspectProperty.PropertyName)
			{
				UpdateAspect();
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Stops a second Dispose call from recycling the same bitmap again.
			if (isDisposed)
				return;
			isDisposed = true;

			if (disposing)
			{
				if (Control != null)
				{
					var currentDrawable = Control.Drawable as BitmapDrawable;
					if (currentDrawable != null)
					{
						var currentImage = currentDrawable.Bitmap;
						if (currentImage != null)
						{
							currentImage.Recycle();
							currentImage.Dispose();
						}
					}
				}
			}

			base.Dispose(disposing);
		}

		void UpdateAspect()
		{
			// ScaleType values are Java-backed objects, so the using releases the managed wrapper
			// once the view has taken the value.
			using (var aspect = ToScaleType(Element.Aspect))
				Control.SetScaleType(aspect);
		}

		static ImageView.ScaleType ToScaleType(Aspect aspect)
		{
			switch (aspect)
			{
				case Aspect.AspectFill:
					return ImageView.ScaleType.CenterCrop;
				case Aspect.Fill:
					return ImageView.ScaleType.FitXy;
				default:
					// Aspect.AspectFit, and any value not matched above, maps to FitCenter.
					return ImageView.ScaleType.FitCenter;
			}
		}

		async void UpdateBitmap(Image previous = null)
		{
			Bitmap bitmap = null;
			var source = Element.Source;

			if (previous != null && Equals(previous.Source, Element.Source))
				return;

			SetIsLoading(true);
			// Blanks the previous picture while the new one loads.
			Control.SetImageResource(global::Android.Resource.Color.Transparent);

			if (source != null)
			{
				try
				{
					// Cancellation, I/O errors and unsupported source types are swallowed and
					// leave bitmap null, so the view stays blank.
					bitmap = await GetImageFromImageSource(source, Context);
				}
				catch (TaskCanceledException)
				{
				}
				catch (IOException)
				{
				}
				catch (NotImplementedException)
				{
				}
			}
			// The await can resume after Source has changed. For example, if Source goes from A to
			// B during A's load, A's result is dropped here and B's own call sets the image.
			if (Element != null && Equals(Element.Source, source) && !isDisposed)
			{
				Control.SetImageBitmap(bitmap);
				if (bitmap != null) {
					// Releases only the managed wrapper; the ImageView keeps its own reference to
					// the Java bitmap.
					bitmap.Dispose();
				}
				SetIsLoading(false);
				((IVisualElementController)Element).NativeSizeChanged();
			}
		}
		async Task<Bitmap> GetImageFromImageSource(ImageSource imgSrc, Context ctx)
		{
			IImageSourceHandler handler;

			if (imgSrc is FileImageSource)
			{
				handler = new FileImageSourceHandler();
			}
			else if (imgSrc is StreamImageSource)
			{
				handler = new StreamImagesourceHandler();
			}
			else if (imgSrc is UriImageSource)
			{
				handler = new AuthImageLoaderSourceHandler();
			}
			else
			{
				// UpdateBitmap catches this and shows no image.
				throw new NotImplementedException();
			}

			var result = await handler.LoadImageAsync(imgSrc, ctx);
			return result;
		}
		static FieldInfo _isLoadingPropertyKeyFieldInfo;
		static FieldInfo IsLoadingPropertyKeyFieldInfo
		{
			get
			{
				// Looked up once by reflection and cached in a static field shared by all renderer
				// instances.
				if (_isLoadingPropertyKeyFieldInfo == null)
				{
					_isLoadingPropertyKeyFieldInfo = typeof(Image).GetField("IsLoadingPropertyKey", BindingFlags.Static | BindingFlags.NonPublic);
				}
				return _isLoadingPropertyKeyFieldInfo;
			}
		}
		void SetIsLoading(bool value)
		{
			var isLoadingPropertyKeyFieldInfo = IsLoadingPropertyKeyFieldInfo;
			// The key is a static field, so GetValue takes null as its instance; setting it
			// through the renderer writes the otherwise read-only property.
			var isLoadingPropertyKey = (BindablePropertyKey)isLoadingPropertyKeyFieldInfo.GetValue(null);
			((IElementController)Element).SetValueFromRenderer(isLoadingPropertyKey, value);
		}
	}

	/// <summary>
	/// For URIs using GET only - Note if you need to use POST/PUT/DELETE/etc. then Create another SourceHandler
	/// </summary>
	public class AuthImageLoaderSourceHandler : IImageSourceHandler
	{
		/// <summary>
		/// Each load creates a new handler in GetImageFromImageSource, so loads never share this
		/// field.
		/// </summary>
		System.IO.Stream stream;

		public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default(CancellationToken))
		{
			MIVATIXApi api = MIVATIXApi.SharedInstance;
			UriImageSource _imagesource = (UriImageSource)imagesource;
			var request = await api.ApiCallAsync(_imagesource.Uri.AbsoluteUri, "GET", null, null, null, true);
			try
			{
				// The response body is decoded straight from the network stream without buffering
				// it first.
				using (stream = request.GetResponseStream())
				{
					return await Android.Graphics.BitmapFactory.DecodeStreamAsync(stream);
				}
			}
			finally
			{
				stream?.Dispose();
			}
		}
	}
}
