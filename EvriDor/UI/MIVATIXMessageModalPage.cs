/*
 * Shows a modal page with a running spinner and a message over a parent page, and removes it
 * again. DisplayMessageModal pushes the page on the parent's navigation and returns it to the
 * caller. Dismiss pops it. WithModalMessage wraps both calls around an async delegate.
 */
using EvriDor.UI;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXMessageModalPage : ContentPage
	{
		public AbsoluteLayout MasterLayout { get; set; }
		public StackLayout VisualLayout { get; set; }
		public ActivityIndicator Indicator { get; set; }
		public Label MessageLabel { get; set; }
		public Page ParentPage { get; set; }
		public MIVATIXMessageModalPage()
		{
			MasterLayout = new AbsoluteLayout();
			MasterLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			MasterLayout.VerticalOptions = LayoutOptions.FillAndExpand;


			VisualLayout = new StackLayout();
			// Proportional position 0.5,0.5 with auto size centres the spinner and the label in
			// the page, whatever the message length.
			AbsoluteLayout.SetLayoutFlags(VisualLayout, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(VisualLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			Indicator = new ActivityIndicator();
			VisualLayout.Children.Add(Indicator);

			MessageLabel = new Label();
			MessageLabel.HorizontalOptions = LayoutOptions.Center;
			VisualLayout.Children.Add(MessageLabel);

			MasterLayout.Children.Add(VisualLayout);

			Content = MasterLayout;
		}

		/// <summary>
		/// Shows the modal, awaits the task, then dismisses it. If the task throws, the modal is
		/// still dismissed before the exception propagates.
		/// </summary>
		public static async Task WithModalMessage(Page parent, string message, Func<Task> tsk)
		{
			var pg = await DisplayMessageModal(parent, message);
			try
			{
				await tsk();
			}
			finally
			{
				await pg.Dismiss();
			}
		}

		public static async Task<MIVATIXMessageModalPage> DisplayMessageModal(Page parent, string message)
		{
			MIVATIXMessageModalPage p = new MIVATIXMessageModalPage();
			p.MessageLabel.Text = message;
			p.Indicator.IsRunning = true;
			p.ParentPage = parent; 
			// The page is returned only after the push has finished, so a Dismiss on it pops a
			// modal that is already shown.
			await p.ParentPage.Navigation.PushModalAsync(p);
			return p; 
		}

		public async Task Dismiss()
		{
			// PopModalAsync removes the topmost modal, so this should run while this page is still
			// on top.
			await Navigation.PopModalAsync(); 
		}
	}
}
