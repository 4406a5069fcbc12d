/*
 * Wraps a copy of an Image's source in a view that scales it on pinch and translates it on pan,
 * keeping the gesture's starting scale and offset in fields between updates.
 */
using System;
using Xamarin.Forms;

namespace EvriDor.UI
{
	/// <summary>
	/// A photo shown full-screen that zooms with a pinch and moves with a pan.
	/// </summary>
	public class MIVATIXZoomablePhoto : ContentView
	{
		readonly Image image;
		double startScale = 1;
		double startX;
		double startY;

		public string PhotoName { get; }

		public MIVATIXZoomablePhoto(Tuple<Image, string> photo)
		{
			PhotoName = photo.Item2;
			image = new Image { Source = photo.Item1.Source, Aspect = Aspect.AspectFit };
			Content = image;

			var pinch = new PinchGestureRecognizer();
			pinch.PinchUpdated += OnPinchUpdated;
			GestureRecognizers.Add(pinch);

			var pan = new PanGestureRecognizer();
			pan.PanUpdated += OnPanUpdated;
			GestureRecognizers.Add(pan);
		}

		void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
		{
			if (e.Status == GestureStatus.Started)
			{
				startScale = image.Scale;
			}
			else if (e.Status == GestureStatus.Running)
			{
				// Each update's e.Scale is relative to the previous update, so the scale is
				// multiplied and then clamped at 1. From 2, updates of 0.8 and then 0.5 give 1.6
				// and then 1.
				startScale = Math.Max(1, startScale * e.Scale);
				image.Scale = startScale;
			}
		}

		void OnPanUpdated(object sender, PanUpdatedEventArgs e)
		{
			if (e.StatusType == GestureStatus.Started)
			{
				startX = image.TranslationX;
				startY = image.TranslationY;
			}
			else if (e.StatusType == GestureStatus.Running && image.Scale > 1)
			{
				image.TranslationX = startX + e.TotalX;
				image.TranslationY = startY + e.TotalY;
			}
		}
	}
}
