/*
 * Email business object whose attributes map the class and each property to feed names.
 * PerformInternalValidation runs base validation, then sets or clears one transient error per
 * address field (To, From, Cc, Bcc), each under its own control name. Addresses are checked by
 * ValidateEmail, which accepts semicolon-separated lists.
 */
using System;
using System.Text.RegularExpressions;
using SQLite;
using EvriDor.DataModel;

namespace EvriDor.DataModel
{
	[MIVATIXSyncableModel]
	[MIVATIXFeedCategory("AdministrationBusinessObjects")]
	[MIVATIXFeedClass("Email")]
	[MIVATIXFeedName("f_email")]
	[MIVATIXPrefix("Email")]
	[MIVATIXPrimaryKeyFeedName("EMAIL_PK")]
	public class MIVATIXEmail : MIVATIXBusinessObject
	{
		[MIVATIXFeedName("EMAIL_FROM")]
		public string EmailFrom { get; set; }

		[MIVATIXFeedName("EMAIL_TO")]
		public string EmailTo { get; set; }

		[MIVATIXFeedName("EMAIL_CC")]
		public string EmailCc { get; set; }

		[MIVATIXFeedName("EMAIL_BCC")]
		public string EmailBcc { get; set; }

		[MIVATIXFeedName("EMAIL_SUBJECT")]
		public string EmailSubject { get; set; }

		[MIVATIXFeedName("EMAIL_BODY")]
		public string EmailBody { get; set; }

		[MIVATIXFeedName("EMAIL_FORMAT")]
		public string EmailFormat { get; set; }

		[MIVATIXFeedName("EMAIL_CreatedDate")]
		public DateTime? EmailCreatedDate { get; set; }

		public override void PerformInternalValidation ()
		{
			base.PerformInternalValidation ();

			var ctrlname = "InternalEmailCheck";

			// Each control name is the prefix plus the field, for example "InternalEmailCheckTo".
			SetOrClearTransientError (EmailTo, ctrlname + "To");
			SetOrClearTransientError (EmailFrom, ctrlname + "From");
			SetOrClearTransientError (EmailCc, ctrlname + "Cc");
			SetOrClearTransientError (EmailBcc, ctrlname + "Bcc");
		}

		/// <summary>
		/// A blank field neither sets nor clears its error, so any error set by an earlier check
		/// stays in place.
		/// </summary>
		private void SetOrClearTransientError (string emailField, string emailCheckCtrlName)
		{
			if (!string.IsNullOrWhiteSpace (emailField)) {
				if (ValidateEmail (emailField)) {
					ClearTransientError (emailCheckCtrlName);
				} else {
					SetTransientError (emailCheckCtrlName, EmailAddressError);
				}
			}
		}

		/// <summary>
		/// The Ignore attribute keeps sqlite-net from mapping this property to a column.
		/// </summary>
		[Ignore]
		private string EmailAddressError { 
			get {
				return MIVATIXUtility.Translate ("iPadSystemMessages/msgEmailFormatInvalid", "The email address is invalid");
			} 
		}

		public static bool ValidateEmail (string emailString)
		{
			bool isEmail = true;
			// \A and \Z anchor the whole trimmed address. The pattern is a dot-separated local
			// part, '@', one or more domain labels each ending in '.', and a final label with no
			// '.' after it.
			string pattern = @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z";
			if (!string.IsNullOrWhiteSpace (emailString)) {
				string[] splitCheck = emailString.Split (';');
				foreach (var eachEmail in splitCheck) {
					if (!string.IsNullOrWhiteSpace (eachEmail) && Regex.Matches (eachEmail.Trim (), pattern, RegexOptions.IgnoreCase).Count == 0) {
						isEmail = false;
					}
				}
			}
			return isEmail;
		}
	}
}
