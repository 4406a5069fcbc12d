/*
 * Builds bold, tail-truncated labels for each column of a work-order task queue listing. The
 * WoNumber column takes its background from the row's priority colour, which is looked up in the
 * shared local database by WoPriId, and its text takes a contrasting colour. Time columns show
 * formatted dates, and other columns use the list data colour. Every label's text is bound to the
 * column's field name as a property path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using EvriDor;
using EvriDor.UI;
using PelroDex.DataModel;

namespace PelroDex.Screens.WorkOrder.Queue
{
	public class WOQueueListingView : MIVATIXListingView
	{
		protected override View CreateTemplateInfoLabelForField(MIVATIXListingField fld)
		{
			Label lbl = new Label { FontAttributes = FontAttributes.Bold };
			if (fld.FieldName.Equals("WoNumber"))
			{
				// Both bindings call Priority on their own, so working out the two colours runs
				// two database queries.
				MIVATIXUtility.SetDynamicBinding(lbl, Label.BackgroundColorProperty, (o) => GetDynamicBGColorForWOLabel(o, fld));
				MIVATIXUtility.SetDynamicBinding(lbl, Label.TextColorProperty, (o) => GetDynamicColorForWOLabel(o, fld));
			}
			else if (fld.IsTimeField)
			{
				MIVATIXUtility.SetDynamicBinding<string>(lbl, Label.FormattedTextProperty, (o) => GetFormattedDate(o, fld));
				lbl.TextColor = MIVATIXWidgetColorPalette.ListDataColor;
			}
			else
			{
				base.CreateTemplateInfoLabelForField(fld);
				lbl.TextColor = MIVATIXWidgetColorPalette.ListDataColor;
			}
			lbl.HorizontalOptions = LayoutOptions.FillAndExpand;
			lbl.LineBreakMode = LineBreakMode.TailTruncation;
			lbl.SetBinding(Label.TextProperty, fld.FieldName);
			return lbl;
		}

		public virtual Color GetDynamicColorForWOLabel(object o, MIVATIXListingField fld)
		{
			if (o is MIVATIXWorkOrderTaskQueue wotq)
			{
				if (wotq.WoPriId.HasValue)
				{
					// A row whose priority id has no matching record, or whose record has no
					// colour, falls through to black text.
					Color? woPriClr = Priority(wotq)?.PriColor;
					if (woPriClr.HasValue && woPriClr is Color woPriClrVal)
						return MIVATIXUtility.GetContrastingColor(woPriClrVal);
				}
			}
			return Color.Black;
		}

		public virtual Color GetDynamicBGColorForWOLabel(object o, MIVATIXListingField fld)
		{
			if (o is MIVATIXWorkOrderTaskQueue wotq)
			{
				if (wotq.WoPriId.HasValue)
				{
					Color? woPriClr = Priority(wotq)?.PriColor;
					if (woPriClr.HasValue && woPriClr is Color woPriClrVal)
						return woPriClrVal;
				}
			}
			// A row with no priority colour gets a transparent background, so the list's own
			// background shows through.
			return Color.Transparent;
		}

		private MIVATIXPriority Priority(MIVATIXWorkOrderTaskQueue wotq)
		{
			// Does the task queue have a priority?
			if (wotq.WoPriId.HasValue)
			{
				// Yes. Look it up from the local DB and return it.
				var db = MIVATIXUtility.SharedDbConnection;
				// Matches on Id, and if several records match, the first one returned is used.
				var pris = db.QueryForRecords<MIVATIXPriority>(new Dictionary<string, object> { { "Id", wotq.WoPriId } });
				if (pris.Count > 0)
					return pris.First();
			}
			// No priority or no priority found in local db
			return null;
		}
	}
}
