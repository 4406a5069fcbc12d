/*
 * Equipment detail page that dates rating changes. On appearing it snapshots the rating value and
 * date; on save, if the value differs from that snapshot without a usable new date, it stamps the
 * current time on the date picker and the equipment before the base save.
 */
using System;

using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EvriDor;
using EvriDor.UI;
using PelroDex.DataModel;
using PelroDex.UI;

namespace PelroDex.Screens.Inventory.Equipment
{
	public partial class DetailScreen : MIVATIXTabbedPage
	{
		long? OrigRatingValue;
		DateTime? OrigRatingDate;

		public DetailScreen() : base()
		{
			InitializeComponent ();

			if (MIVATIXUtility.ApiVersionAtLeast("7"))
			{
				InventoryConditionDropDown.IsFreeformAllowed = false;
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			MIVATIXEquipment equipment = this.BusinessObject as MIVATIXEquipment;
			OrigRatingValue = equipment.FmRatingValue;
			OrigRatingDate = equipment.FmRatingDate;
		}

        public override void SaveClicked(object o, EventArgs evtargs)
		{
			MIVATIXEquipment equipment = this.BusinessObject as MIVATIXEquipment;
			if (equipment.FmRatingValue != OrigRatingValue)
			{
				// A date the user changed is kept unless it was cleared while a rating value
				// remains; then the current time is used.
				if (equipment.FmRatingDate != OrigRatingDate)
				{
					if (equipment.FmRatingDate == null)
					{
						if (equipment.FmRatingValue != null)
						{
							dtRating.SelectedDateTime = DateTime.Now;
							equipment.FmRatingDate = DateTime.Now;
						}
					}
				}
				else
				{
					dtRating.SelectedDateTime = DateTime.Now;
					equipment.FmRatingDate = DateTime.Now;
				}
			}
			base.SaveClicked(o, evtargs);
		}
	}
}
