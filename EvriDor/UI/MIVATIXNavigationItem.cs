/*
 * Describes one menu entry: its title, target screen, page type, icon, click action and child
 * items. Translation and langstring lookups go through ScreenName and ControlName. Permissions are
 * fetched lazily and cached, and IsPermitted decides whether the entry can be offered.
 */
using System.Collections.Generic;
using System;


using Xamarin.Forms;
using EvriDor.UI;
using EvriDor.DataModel;

namespace EvriDor.UI
{
	public class MIVATIXNavigationItem : ITMAUsesLangstring
	{
		public bool ShouldShowAlways { get; set; }
		public string Title { get; set; }
		public string ScreenName { get; set; }
		public string ControlName { get; set; }
		public string ScreenNameForMenuAccess { get; set; }
		public string TranslatedTitle
		{
			get
			{
				return MIVATIXUtility.Translate(this.ScreenName, this.ControlName, this.Title);
			}
		}
		public MIVATIXLangstring Langstring
		{
			get
			{
				return MIVATIXUtility.GetLangstring(this.ScreenName, this.ControlName);
			}
			set
			{
				// The langstring is always derived from ScreenName and ControlName, so assigning
				// one is rejected.
				throw new NotSupportedException("Don't set langstrings on this object directly");
			}
		}
		public Action<Page, MIVATIXNavigationItem> ClickAction { get; set; }
		public List<MIVATIXNavigationItem> SubItems { get; set; }
		public string IconName { get; set; }
		public string IconFileName { get; set; }
		public Type PageType { get; set; }

		MIVATIXMenuAccess menuAccessPerms;

		public MIVATIXMenuAccess MenuAccessPermissions
		{
			get
			{
				// A null lookup result is not cached and is looked up again on the next read. A
				// non-empty ScreenNameForMenuAccess takes precedence over ScreenName.
				if(menuAccessPerms == null)
				{
					string screenName = ScreenNameForMenuAccess;
					if (string.IsNullOrEmpty(screenName))
					    screenName = ScreenName;
					menuAccessPerms = MIVATIXUtility.MenuAccessForScreenName(screenName);
				}
			    return menuAccessPerms; 
			}
		}

		public bool HasSubItems
		{
			get
			{
				if (SubItems == null) return false;
				return (SubItems.Count >= 1);
			}
		}

		public ImageSource NavImage
		{
			get
			{
				// IconFileName wins, then IconName, then a name built from the screen: ScreenName
				// "Orders" gives navicon_Orders.png.
				if (IconFileName != null)
				{
					return ImageSource.FromFile(IconFileName);
				}
				else
				{
					var fileName = IconName; 
					if (fileName == null)
					{
						fileName = "navicon_" + ScreenName + ".png";
					}
					return ImageSource.FromFile(fileName);
				}
			}
		}

		public bool IsPermitted
		{
			get
			{
				if (this.ShouldShowAlways)
				{
					return true;
				}
				// ShouldShowAlways bypasses permissions. Otherwise, missing permissions count as
				// not permitted.
				return MenuAccessPermissions?.HasAnyPermission == true; 
			}
		}
	}
}
