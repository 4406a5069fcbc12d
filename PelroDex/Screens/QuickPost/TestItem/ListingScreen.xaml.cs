/*
 * Sets up a listing page so that each object its list inserts is stamped with the current local
 * time when it is a work-order item link.
 */
using System;

using Xamarin.Forms;

using EvriDor.UI;
using EvriDor.DataModel;

using PelroDex.DataModel;

namespace PelroDex.Screens.QuickPost.TestItem
{
	public partial class ListingScreen : MIVATIXListingPage
	{
		public ListingScreen ()
		{
			InitializeComponent ();

            // Stamps each newly inserted entry; objects other than MIVATIXWorkOrderItemLink are left
            // unchanged.
            ListingView.PostInsertionModificationAction = delegate (MIVATIXBusinessObject obj)
            {
                // The as cast gives null instead of throwing for any other type.
                MIVATIXWorkOrderItemLink lnk = obj as MIVATIXWorkOrderItemLink;
                if (lnk != null)
                {
                    // DateTime.Now is local time, not UTC.
                    lnk.WolnkDateUsed = DateTime.Now;
                }
            };
		}
	}
}
