/*
 * Work-order listing that customises how each field is drawn. The WoNumber cell takes its
 * background from the priority colour and picks a contrasting text colour. Time fields show a
 * formatted date, and every other field uses the standard data colour. Opening a detail page first
 * marks an unread local work order as read.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.WorkOrder
{
	public class WOListingView: MIVATIXListingView
	{		
		protected override View CreateTemplateInfoLabelForField(MIVATIXListingField fld)
		{
			var label = new Label() { FontAttributes = FontAttributes.Bold };
			if (fld.FieldName == "WoNumber")
			{
				MIVATIXUtility.SetDynamicBinding<Color>(label, Label.BackgroundColorProperty, o => GetDynamicBGColorForWOLabel(o, fld));
				MIVATIXUtility.SetDynamicBinding<Color>(label, Label.TextColorProperty, o => GetDynamicColorForWOLabel(o, fld));
			}
			else if (fld.IsTimeField)
			{
				MIVATIXUtility.SetDynamicBinding(label, Label.FormattedTextProperty, o => GetFormattedDate(o, fld));
				label.TextColor = MIVATIXWidgetColorPalette.ListDataColor;
			}
			else
			{
				base.CreateTemplateInfoLabelForField(fld);
				label.TextColor = MIVATIXWidgetColorPalette.ListDataColor;
			}
			label.HorizontalOptions = LayoutOptions.FillAndExpand;
			label.LineBreakMode = LineBreakMode.TailTruncation;
            // Every branch, time fields included, also binds Text to the property named by the
            // field.
            label.SetBinding(Label.TextProperty, fld.FieldName);
			return label;
		}

		public virtual Color GetDynamicColorForWOLabel(Object o, MIVATIXListingField fld)
		{
			var item = o as MIVATIXWorkOrder;
			Color fontColor = Color.Black;
			if (item != null)
			{
				// With no priority, or no colour set on it, the text stays black.
				if (item.Priority?.PriColor is Color bgColor)
				{
					fontColor = MIVATIXUtility.GetContrastingColor(bgColor);
				}
			}

			return fontColor;
		}

		public virtual Color GetDynamicBGColorForWOLabel(Object o, MIVATIXListingField fld)
		{
			var bgColor = Color.Transparent;
			var item = o as MIVATIXWorkOrder;
			if (item != null)
			{
				// Without a priority colour the background stays transparent, so the list's own
				// background shows through.
				if (item.Priority?.PriColor is Color bg)
				{
					bgColor = bg;
				}
				
			}
			return bgColor;
		}

		public override async System.Threading.Tasks.Task PushToDetailPageWithObject(MIVATIXBusinessObject obj)
		{
            // Only items that are both stored locally and unread are marked, and this happens
            // before navigation starts.
            if (obj is MIVATIXWorkOrder item && item.IsInLocalDatabase && item.IsUnread)
			{
				item.MarkAsRead();
			}

            await base.PushToDetailPageWithObject(obj);
		}
	}
}
