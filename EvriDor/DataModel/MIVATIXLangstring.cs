/*
 * Holds one localized string record per screen and control, together with the length, range,
 * required and pattern rules for that control, and checks values against those rules. Records
 * reach the local SQLite table through LoadStringsRemotely. It fetches the language from the
 * server, replaces the stored rows inside a transaction when one can be started, and numbers the
 * rows from 1. LoadStrings reads local rows first and goes to the server only when none exist for
 * the language or a reload is forced. GetErrorStringForValue returns a translated message for the
 * first failed rule, or null when the value passes.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace EvriDor.DataModel
{
    public class MIVATIXLangstring : MIVATIXBusinessObject
    {
        public string Language { get; set; }

        [MIVATIXFeedName("uniquePageName")]
        public string ScreenName { get; set; }

        [MIVATIXFeedName("controlName")]
        public string ControlName { get; set; }

        [MIVATIXFeedName("langstring")]
        public string Langstring { get; set; }

        [MIVATIXFeedName("relatedControl")]
        public string RelatedControl { get; set; }

        [MIVATIXFeedName("minimumLength")]
        public int? MinimumLength { get; set; }

        [MIVATIXFeedName("maximumLength")]
        public int? MaximumLength { get; set; }

        [MIVATIXFeedName("displayProperties")]
        public string DisplayProperties { get; set; }

        [MIVATIXFeedName("controlWidth")]
        public int? ControlWidth { get; set; }

        [MIVATIXFeedName("hyperlinkURL")]
        public string HyperlinkURL { get; set; }

        [MIVATIXFeedName("tooltip")]
        public string Tooltip { get; set; }

        [MIVATIXFeedName("browseWindowLangstring")]
        public string BrowseWindowLangstring { get; set; }

        [MIVATIXFeedName("tabstop")]
        public int? TabStop { get; set; }

        [MIVATIXFeedName("tabindex")]
        public int? TabIndex { get; set; }

        [MIVATIXFeedName("required")]
        public bool IsRequired { get; set; }

        [MIVATIXFeedName("pfld_minimum")]
        public double? MinimumValue { get; set; }

        [MIVATIXFeedName("pfld_maximum")]
        public double? MaximumValue { get; set; }

        [MIVATIXFeedName("regular_expression")]
        public string RegularExpression { get; set; }

        [MIVATIXFeedName("regular_errorMessage")]
        public string RegularExpressionErrorMessage { get; set; }

        /// <summary>
        /// This and IsVisible both start as true on a new instance.
        /// </summary>
        [MIVATIXFeedName("enabled")]
        public bool IsEnabled { get; set; } = true;

        [MIVATIXFeedName("visible")]
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Joins ScreenName and ControlName as "Screen/Control". The SQLite Ignore attribute keeps
        /// it out of the stored columns.
        /// </summary>
        [Ignore]
        public string FullControlName
        {
            get { return ScreenName + "/" + ControlName; }
            set
            {
                // A null or blank value clears both parts instead of splitting.
                if (string.IsNullOrWhiteSpace(value))
                {
                    ScreenName = null;
                    ControlName = null;
                }
                else
                {
                    // The value must contain at least one '/'. For example, "Login/txtUser" sets
                    // ScreenName "Login" and ControlName "txtUser", and any segments after the
                    // second are dropped.
                    string[] parts = value.Split('/');
                    ScreenName = parts[0];
                    ControlName = parts[1];
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: maximum length, minimum length,
        /// empty/required, pattern, numeric range, then the markup check. A null value is treated
        /// as an empty string. Length limits that are null or zero compare as false and are
        /// skipped.
        /// </summary>
        public string GetErrorStringForValue(object val, bool force_required = false)
        {
            string retval;
            try
            {
                string str = "";
                if (val != null)
                    str = val.ToString();
                // Example: with MaximumLength 5, "abcdef" (length 6) gets the too-long message.
                if (MaximumLength > 0 && str.Length > MaximumLength)
                {
                    retval = MIVATIXUtility.Translate("iPadSystemMessages/msgFieldTooLong", "Field too long");
                }
                else if (MinimumLength > 0 && str.Length < MinimumLength)
                {
                    // This runs before the empty check, so an empty value with MinimumLength 3
                    // reports too short even when the field is not required.
                    retval = MIVATIXUtility.Translate("iPadSystemMessages/msgFieldTooShort", "Field too short");
                }
                else if (string.IsNullOrWhiteSpace(str))
                {
                    // force_required lets a caller demand a value even when IsRequired is false.
                    if (IsRequired || force_required)
                        retval = MIVATIXUtility.Translate("iPadSystemMessages/msgFieldCannotBeEmpty", "Field cannot be empty");
                    else
                        retval = null;
                }
                else if (!string.IsNullOrWhiteSpace(RegularExpression) && new Regex(RegularExpression).Matches(str).Count == 0)
                {
                    // The pattern is not anchored, so any match inside the value passes; for
                    // example, the pattern \d accepts "a1". The stored error message is returned
                    // as is, without translation.
                    retval = RegularExpressionErrorMessage;
                }
                else
                {
                    retval = null;
                    if (MaximumValue != null || MinimumValue != null)
                    {
                        double? val2 = null;
                        try
                        {
                            val2 = Convert.ToDouble(str);
                        }
                        catch
                        {
                            // This returns directly, so a non-numeric value never reaches the
                            // markup check.
                            return MIVATIXUtility.Translate("iPadSystemMessages/msgNotFormattedAsNumber", "Not formatted as a number");
                        }
                        if (MaximumValue != null && val2 > MaximumValue) {
                            retval = MIVATIXUtility.Translate("iPadSystemMessages/msgNumberTooLarge", "Number too large");
                        }
                        else if (MinimumValue != null && val2 < MinimumValue) {
                            retval = MIVATIXUtility.Translate("iPadSystemMessages/msgNumberTooSmall", "Number too small");
                        }
                    }
                    // Runs only when no other error was found: "<b" is flagged, while "< b"
                    // passes.
                    if (retval == null && new Regex(@"<\w").Matches(str).Count > 0)
                    {
                        retval = MIVATIXUtility.Translate("iPadSystemMessages/msgLikeHTMLString", "Field looks like HTML string - all < need to have a space before other characters");
                    }
                }
            }
            catch (Exception ee)
            {
                // Any exception, such as an invalid pattern in RegularExpression, becomes a
                // message with the exception text appended instead of propagating.
                retval = MIVATIXUtility.Translate("iPadSystemMessages/msgErrorProcessingValidation", "Error processing validation").ToString() + ": " + ee.Message;
            }
            return retval;
        }

        /// <summary>
        /// When forcereload is false, any local rows for lang are returned; an empty local result
        /// falls through to the server.
        /// </summary>
        public static async Task<IEnumerable<MIVATIXLangstring>> LoadStrings(string lang, bool forcereload = false)
        {
            if (!forcereload)
            {
                var resp = MIVATIXLangstring.LoadStringsLocally(lang);
                if (resp.Count() > 0)
                    return resp; //otherwise fall through and reload from server
            }
            return await MIVATIXLangstring.LoadStringsRemotely(lang);

        }

        /// <summary>
        /// Reads every stored langstring, then filters the rows in memory by Language.
        /// </summary>
        public static IEnumerable<MIVATIXLangstring> LoadStringsLocally(string lang)
        {
            var conn = MIVATIXUtility.SharedDbConnection;
            // Only langstrings stored for the requested language are returned.
            return ((System.Collections.IEnumerable)conn.QueryForRecords(typeof(MIVATIXLangstring))).Cast<MIVATIXLangstring>().Where(s => s.Language == lang);
        }

        /// <summary>
        /// Returns an empty list, leaving the table untouched, when the response has no NewDataSet
        /// object.
        /// </summary>
        public static async Task<IEnumerable<MIVATIXLangstring>> LoadStringsRemotely(string lang)
        {
            var conn = MIVATIXUtility.SharedDbConnection;
            var resp = await MIVATIXApi.SharedInstance.ApiCallJsonAsync("/MobileLangStrings/" + lang, "GET");
            var ds = resp["NewDataSet"] as JObject;
            if (ds == null)
                return new List<MIVATIXLangstring>();

            // Commit and rollback are called only when this call started the transaction.
            bool transaction_started = conn.AttemptBeginTransaction();
            List<MIVATIXLangstring> langstrings = new List<MIVATIXLangstring>();
            try
            {
                // The local table is cleared only once the server has returned a data set.
                conn.DeleteAllRecords(typeof(MIVATIXLangstring));
                JArray ls_array = ds["Langstrings"] as JArray;

                int i = 0;
                foreach (var v in ls_array)
                {
                    MIVATIXLangstring ls = new MIVATIXLangstring();
                    ls.SetValuesFromFeed(v as JObject);
                    // Language and Id are set after SetValuesFromFeed, so they override any values
                    // from the feed. The ids run 1, 2, 3 in feed order.
                    ls.Language = lang;
                    ls.Id = i + 1;
                    conn.Insert(ls);
                    langstrings.Add(ls);
                    i++;
                }

                if (transaction_started)
                    conn.Commit();
            }
            catch
            {
                if (transaction_started)
                    conn.Rollback();
                // The exception is rethrown after the rollback, so callers of LoadStrings see the
                // failure.
                throw;
            }
            return langstrings;
        }

    }
}
