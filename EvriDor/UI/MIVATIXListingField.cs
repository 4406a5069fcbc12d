/*
 * Describes one column of a listing: its field name, its translated title, and whether it is used
 * for search, display and sort, each gated by a matching ShouldAllow flag. The computed properties
 * combine these flags, and ManualSortField splits sorting between manual sorting and sorting in
 * the fetch. ToDefaultsDictionary and SetFieldInfoFromDefaultsDictionary write and read the user
 * settings as a dictionary, and Duplicate gives a separate copy for editing.
 */
using System;
using System.Collections.Generic;

namespace EvriDor.UI
{
    public class MIVATIXListingField : ITMAFieldDescription
    {
        public string FieldName { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }
        public string Title { get; set; }
        public string VersionMatch { get; set; }

        /// <summary>
        /// Looks the title up by ScreenName and ControlName, passing Title as the third argument,
        /// where other calls pass their default text.
        /// </summary>
        public string TranslatedTitle
        {
            get
            {
                return MIVATIXUtility.Translate(this.ScreenName, this.ControlName, this.Title);
            }
            // Assignments are accepted and ignored.
            private set
            {
            }
        }

        /// <summary>
        /// Every flag starts true, so a new field is searched, displayed and sorted ascending
        /// unless told otherwise.
        /// </summary>
        public bool ShouldAllowInSearch { get; set; } = true;
        public bool ShouldAllowInDisplay { get; set; } = true;
        public bool ShouldAllowInSort { get; set; } = true;

        public bool IsSearchField { get; set; } = true;
        public bool IsDisplayField { get; set; } = true;
        public bool IsSortField { get; set; } = true;
        public bool ShouldSortAscending { get; set; } = true;

        public bool IsTimeField { get; set; }
        public bool IsDateField { get; set; }

        public double SizeScale { get; set; } = 1.0;
        public bool ManualSortField { get; set; }

        public string AllowAccessIf { get; set; }

        public MIVATIXListingField Myself
        {
            get { return this; }
        }

        public string SerializationFieldName { get; set; }

        /// <summary>
        /// An attributeName read back from a defaults dictionary wins; otherwise FieldName with its
        /// first letter lowered is used, so CustomerName gives customerName. FieldName needs at
        /// least one character here.
        /// </summary>
        public string BestFieldNameForSerialization
        {
            get
            {
                if (!string.IsNullOrEmpty(SerializationFieldName))
                {
                    return this.SerializationFieldName;
                }

                var camelCase = this.FieldName; 
                return camelCase.Substring(0, 1).ToLower() + camelCase.Substring(1);
            }
        }

        public bool ShouldBeSearched
        {
            get
            {
                return this.ShouldAllowInSearch && this.IsSearchField;
            }
        }

        /// <summary>
        /// ShouldBeSortedManually and ShouldBeSortedInFetch share the two sort flags and differ
        /// only on ManualSortField, so at most one of them is true.
        /// </summary>
        public bool ShouldBeSortedManually
        {
            get
            {
                return this.ShouldAllowInSort && this.IsSortField && this.ManualSortField;
            }
        }

        public bool ShouldBeSortedInFetch
        {
            get
            {
                return this.ShouldAllowInSort && this.IsSortField && this.ManualSortField == false;
            }
        }

        /// <summary>
        /// Copies the listed settings into a new object; SerializationFieldName and VersionMatch
        /// are not among them, so the copy's BestFieldNameForSerialization comes from FieldName.
        /// </summary>
        public MIVATIXListingField Duplicate()
        {
            return new MIVATIXListingField()
            {
                FieldName = this.FieldName,
                ScreenName = this.ScreenName,
                ControlName = this.ControlName,
                Title = this.Title,
                IsTimeField = this.IsTimeField,
                IsDateField = this.IsDateField,
                ShouldAllowInDisplay = this.ShouldAllowInDisplay,
                ShouldAllowInSearch = this.ShouldAllowInSearch,
                ShouldAllowInSort = this.ShouldAllowInSort,
                ShouldSortAscending = this.ShouldSortAscending,
                IsSearchField = this.IsSearchField,
                IsDisplayField = this.IsDisplayField,
                IsSortField = this.IsSortField,
                SizeScale = this.SizeScale,
                ManualSortField = this.ManualSortField,
                AllowAccessIf = this.AllowAccessIf
            };
        }

        /// <summary>
        /// controlName joins ScreenName and ControlName with a slash; it is written here but not
        /// read back by SetFieldInfoFromDefaultsDictionary.
        /// </summary>
        public Dictionary<string, object> ToDefaultsDictionary()
        {
            return new Dictionary<string, object>()
            {
                ["attributeName"] = this.BestFieldNameForSerialization,
                ["searchByField"] = this.IsSearchField,
                ["displayField"] = this.IsDisplayField,
                ["sortByField"] = this.IsSortField,
                ["sortAscending"] = this.ShouldSortAscending,
                ["controlName"] = this.ScreenName + "/" + this.ControlName,
                ["scale"] = this.SizeScale
            }; 
        }

        /// <summary>
        /// Only keys present in the dictionary change the field; missing keys leave current values.
        /// </summary>
        public void SetFieldInfoFromDefaultsDictionary(IDictionary<string, object> d)
        {
            if (d.ContainsKey("attributeName"))
            {
                SerializationFieldName = d["attributeName"] as string;
            }
            if (d.ContainsKey("searchByField"))
            {
                // Equals(true) holds only for a boxed Boolean true, so a string such as true or a
                // number sets the flag to false.
                IsSearchField = d["searchByField"].Equals(true);
            }
            if (d.ContainsKey("displayField"))
            {
                IsDisplayField = d["displayField"].Equals(true);
            }
            if (d.ContainsKey("sortByField"))
            {
                IsSortField = d["sortByField"].Equals(true);
            }
            if (d.ContainsKey("sortAscending"))
            {
                ShouldSortAscending = d["sortAscending"].Equals(true);
            }
            if (d.ContainsKey("scale"))
            {
                // Only a boxed double is taken; a null, an int or any other type resets the scale
                // to 1.0.
                var scale = d["scale"] as double?; 
                SizeScale = scale ?? 1.0;
            }
        }
	}
}
