/*
 * A toolbar item whose text comes from a langstring looked up by screen and control name, falling
 * back to DefaultText. Each of the three setters reruns the lookup, so the text ends up the same
 * whatever order they are assigned in.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXToolbarItem : ToolbarItem, ITMAUsesLangstring
	{
		string screen_name;
		public virtual string ScreenName
		{
			get
			{
				return screen_name;
			}
			set
			{
				screen_name = value;
				TrySetupLangstring();
			}
		}
		string control_name;
		public virtual string ControlName
		{
			get
			{
				return control_name;
			}
			set
			{
				control_name = value;
				TrySetupLangstring();
			}
		}
		string default_text;
		public virtual string DefaultText
		{
			get
			{
				return default_text;
			}
			set
			{
				default_text = value;
				TrySetupLangstring();
			}
		}
		public virtual DataModel.MIVATIXLangstring Langstring { get; set; }

		/// <summary>
		/// Langstring is only replaced when both names are non-blank. If no langstring was found,
		/// Text falls back to DefaultText, while a langstring found earlier stays in effect if a
		/// name is later cleared.
		/// </summary>
		protected virtual void TrySetupLangstring()
		{
			if (!String.IsNullOrWhiteSpace(ScreenName) && !String.IsNullOrWhiteSpace(ControlName))
			{
				Langstring = MIVATIXUtility.GetLangstring(ScreenName, ControlName);
				if (Langstring != null)
				{
					this.Text = Langstring.Langstring;
				}
			}
			if (Langstring == null)
			{
				this.Text = DefaultText;
			}
		}

		public virtual bool? HideIfNew { get; set; } = true;


		public MIVATIXToolbarItem()
		{
		}
	}
}
