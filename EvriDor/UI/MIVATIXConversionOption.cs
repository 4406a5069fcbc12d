/*
 * Describes an action offered on a page shell: it decides whether it should be hidden there,
 * supplies its caption, and does its work when activated. Activate first raises the Activated
 * event if anyone has subscribed; otherwise it calls the method named by ActivationMethod, found
 * by reflection, or performs a conversion. A conversion creates a new business object of the type
 * named by EntityName, fills fields in from the shell's current object as ConversionOptionDefaults
 * directs, and pushes that entity's detail screen. PageShell must be set before Activate runs,
 * because every path other than the event dereferences it.
 */
using System;
using System.Collections.Generic;
using SQLite;
using EvriDor.DataModel;
using Xamarin.Forms;
using EvriDor.DataModel.Expression;
using System.Reflection;

namespace EvriDor.UI
{
    /// <summary>
    /// When SourceFieldName is not a public property of the source object, the name text itself is
    /// copied to the target field.
    /// </summary>
    public class MIVATIXConversionOptionDefault
    {
        public string SourceFieldName { get; set; }
        public string TargetFieldName { get; set; }
    }

	/// <summary>
	/// Child elements written inside this option in XAML are added to ConversionOptionDefaults.
	/// </summary>
	[ContentProperty("ConversionOptionDefaults")]
	public class MIVATIXConversionOption : ITMAUsesLangstring
	{
		/// <summary>
		/// Entity name to convert to
		/// </summary>
		 
		public string EntityName { get; set; }
		public string Title { get; set; }
		public string ControlName { get; set; }
		public string ScreenName { get; set; }

		public List<MIVATIXConversionOptionDefault> ConversionOptionDefaults { get; set; } = new List<MIVATIXConversionOptionDefault>();

		public MIVATIXLangstring Langstring { get; set; }

		public ITMAPageShell PageShell { get; set; }
		public string TranslatedTitle
		{
			get
			{
                // With no ControlName, an EntityName gives "Create" followed by the translated
                // class name, and otherwise the raw Title is shown; with a ControlName, Title is
                // translated through this option.
                if (ControlName == null)
                {
                    // Short-circuit this because we don't know if EntityTypes has been translated before, and generally, the API should return a sensible localized value
                    if (EntityName != null)
                    {
                        var typname = MIVATIXUtility.TranslateClassName(EntityName);
                        return MIVATIXUtility.Translate("iPadSystemMessages", "lblCreate", "_Create") + " " + typname;
                    }
                    return Title;
                }
                return MIVATIXUtility.Translate(this, Title);
			}
		}
		public string ActivationMethod { get; set; }
		public event EventHandler Activated;

		public bool ShouldHideIfNew { get; set; }

		public string VisiblePredicateString { get; set; }

		/// <summary>
		/// Requires permission to "Add" for the current screen.
		/// </summary>
		/// <value><c>true</c> if requires add permission; otherwise, <c>false</c>.</value>
		public bool RequiresAddPermission { get; set; }

		/// <summary>
		/// Requires permission to "Edit" for the current screen.
		/// </summary>
		/// <value><c>true</c> if requires edit permission; otherwise, <c>false</c>.</value>
		public bool RequiresEditPermission { get; set; }

		/// <summary>
		/// Performs a cross-screen validation of RequiresAdd for the given screen.
		/// </summary>
		/// <value>The screen name to check whether we have add permissions for.</value>
		public string RequiresAddPermissionForScreen { get; set; }

		public virtual bool ShouldHideFor(ITMAPageShell shell)
        {

			MIVATIXBusinessObject lobj = shell.BusinessObject;
            // Checks run in order and the first one that matches hides the option;
            // shell.BusinessObject must be non-null for this first check.
            if (ShouldHideIfNew && !lobj.IsInRemoteDatabase)
            {
                return true;
            }

			if (RequiresAddPermission)
			{
				// Null permissions on the shell do not hide the option, because null == false is
				// false.
				if (shell.MenuAccessPermissions?.CanAdd == false)
				{
					return true;
				}
			}

			if (RequiresEditPermission)
			{
				if (shell.MenuAccessPermissions?.CanEdit == false)
				{
					return true;
				}
			}

			if (RequiresAddPermissionForScreen != null)
			{
				var macc = MIVATIXUtility.MenuAccessForScreenName(RequiresAddPermissionForScreen);
				// In contrast, a screen with no menu access entry counts as lacking add permission
				// and hides the option.
				if (!(macc?.CanAdd ?? false))
				{
					return true;
				}
			}

			if (VisiblePredicateString != null)
			{
				// The predicate is parsed again on each call, and only an explicit false result
				// hides the option.
				var pred = BooleanOperatorExpression.Parse(VisiblePredicateString);
				if (pred.EvaluateWithObject(lobj).Equals(false))
				{
					return true;
				}
			}

            return false;
        }

		/// <summary>
		/// The signature matches EventHandler, so the method can be attached directly to a Clicked
		/// event.
		/// </summary>
		public void Activate(object o, EventArgs e)
		{
			if (Activated != null)
			{
				Activated.Invoke(this, EventArgs.Empty);
			}
			else
			{
				if (ActivationMethod == null)
				{
					PerformAsConversion();
				}
				else
				{
					// Lookups go in this order: a public method on this option taking the shell, a
					// parameterless public method on the shell, then public static methods on
					// MIVATIXPageShellUtil and MIVATIXUtility taking the shell; the first one
					// found is invoked.
					var has_class_method = GetType().GetRuntimeMethod(ActivationMethod, new Type[] { typeof(ITMAPageShell) });
					if (has_class_method != null)
					{
						has_class_method.Invoke(this, new object[] { PageShell });
						return;
					}

					var has_page_method = PageShell.GetType().GetRuntimeMethod(ActivationMethod, new Type[] { });
					if (has_page_method != null)
					{
						has_page_method.Invoke(PageShell, new object[] { });
						return;
					}

					var has_shellutil_method = typeof(MIVATIXPageShellUtil).GetRuntimeMethod(ActivationMethod, new Type[] { typeof(ITMAPageShell) });
					if (has_shellutil_method != null)
					{
						has_shellutil_method.Invoke(null, new object[] { PageShell });
						return;
					}

					var has_tmautil_method = typeof(MIVATIXUtility).GetRuntimeMethod(ActivationMethod, new Type[] { typeof(ITMAPageShell) });
					if (has_tmautil_method != null)
					{
						has_tmautil_method.Invoke(null, new object[] { PageShell });
						return;
                    }

                    // When no method matches, the user is shown an alert and nothing else happens.
                    MIVATIXUtility.DisplayAlert(PageShell as Element, "Unable to perform action", "Unable to perform action " + ActivationMethod, "OK");
                }

			}
		}

		public void PerformAsConversion()
		{
			var bobj = PageShell.BusinessObject;
			var dboj = MIVATIXBusinessObject.CreateBusinessObject(MIVATIXUtility.GetType(EntityName));
			var vs = VStatic.For(dboj);

            foreach (var kvp in ConversionOptionDefaults)
            {
                var prop = bobj.GetType().GetRuntimeProperty(kvp.SourceFieldName);
                // For example, a SourceFieldName that names a property copies that property's
                // value, while one that names no property stores the name text itself.
                var val = prop == null ? kvp.SourceFieldName : prop.GetValue(bobj);
                dboj.SetPropertyGeneric(kvp.TargetFieldName, val);
            }

            // The detail screen type comes from the entity's MIVATIXDetailScreenType class
            // attribute; without it the user is alerted and no screen opens.
            var detscreentyp = vs.GetClassAttribute<MIVATIXDetailScreenType>()?.DetailScreenType;
			if (detscreentyp == null)
			{
				MIVATIXUtility.DisplayAlert(PageShell as Element, "Alert", "No detail screen associated with entity " + EntityName, "OK");
				return;
			}
			var detscreen = Activator.CreateInstance(detscreentyp) as ITMAPageShell;
			detscreen.BusinessObject = dboj;
			MIVATIXMenuAccess macc = null;
			// If no entry exists for the screen name, the entry for the same name with
			// "SingleTask" added is used; a blank name leaves the permissions null.
			if (!string.IsNullOrWhiteSpace(RequiresAddPermissionForScreen))
			{
				macc = MIVATIXUtility.MenuAccessForScreenName(RequiresAddPermissionForScreen);
				if (macc == null)
				{
					macc = MIVATIXUtility.MenuAccessForScreenName(RequiresAddPermissionForScreen + "SingleTask");
				}
			}
			detscreen.MenuAccessPermissions = macc;


			// Navigation happens only when the shell is a Page, and the push is not awaited, so
			// this method returns before navigation finishes.
			if (PageShell as Page != null)
			{
				(PageShell as Page).Navigation.PushAsync(detscreen as Page);
			}
		}


	}
}
