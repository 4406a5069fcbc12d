/*
 * Attributes that tie business-object types and properties to feeds, screens, versions and item
 * types. Most of them only store their constructor arguments. MIVATIXFeedName and
 * MIVATIXVersionMatch check their version text against MIVATIXUtility.MatchesVersionSpecification
 * each time they are read. The marker attributes carry no data and differ only in their ToString
 * text.
 */
using System;

namespace EvriDor.DataModel
{
	public class MIVATIXListingScreenType : Attribute
	{
		public MIVATIXListingScreenType (Type t) {
			ListingScreenType = t;
		}

		public Type ListingScreenType { get; set; }
	}

	public class MIVATIXDetailScreenType : Attribute
	{
		public MIVATIXDetailScreenType (Type t) {
			DetailScreenType = t;
		}

		public Type DetailScreenType { get; set; }
	}

	public class MIVATIXPrimaryKeyFeedName : Attribute
	{
		/// <summary>
		/// When both are given, name wins over column. When neither is given, the feed name stays
		/// null.
		/// </summary>
		public MIVATIXPrimaryKeyFeedName (string name = null, string column = null) {
			PrimaryKeyFeedName = name ?? column;
		}

		public string PrimaryKeyFeedName { get; set; }
	}

	public class MIVATIXFeedName : Attribute {

		/// <summary>
		/// The feed name is given as name or column; a version constraint or the document version
		/// that brought the field both become the version specification.
		/// </summary>
		public MIVATIXFeedName (string name = null, string version = null, string column = null, string constraints = null, string documentVersion = null) {
			// For example, (column: "EMAIL_TO") gives FeedName "EMAIL_TO". For the version,
			// version comes first, then constraints, then documentVersion.
			FeedName = name ?? column;
			Version = version ?? constraints ?? documentVersion;
		}

		public string FeedName { get; set; }

		public string Version { get; set; }

		/// <summary>
		/// Re-evaluated on every read, never cached.
		/// </summary>
		public bool AvailableForFeed {
			get {
				return MIVATIXUtility.MatchesVersionSpecification(Version);
			}
		}
	}

	public class MIVATIXLinkedDocumentsWindowIdAttribute : Attribute {
		/// <summary>
		/// Stores the window id, which ToString prints after a label.
		/// </summary>
		public MIVATIXLinkedDocumentsWindowIdAttribute (int wind_id) {
			LinkedDocumentsWindowId = wind_id;
		}

		public int LinkedDocumentsWindowId;

		public override string ToString ()
		{
			return "Linked docs window ID: " + LinkedDocumentsWindowId.ToString();
		}
	}

	public class MIVATIXStaticModelAttribute : Attribute {
		public override string ToString ()
		{
			return "Is Static Data";
		}
	}

	public class MIVATIXSyncableModelAttribute : Attribute {
		public override string ToString ()
		{
			return "Is Syncable Model";
		}
	}

	public class MIVATIXDependentModelAttribute : Attribute {
		public override string ToString ()
		{
			return "Is Dependent Model";
		}
	}

	public class MIVATIXFeedCategory : Attribute {
		public MIVATIXFeedCategory (string cat) {
			FeedCategory = cat;
		}

		public string FeedCategory { get; set; }
	}

	public class MIVATIXFeedClass : Attribute {		
		public MIVATIXFeedClass (string fcls) {
			FeedClass = fcls;
		}

		public string FeedClass { get; set; }
	}

	public class MIVATIXPrefix : Attribute {
		public MIVATIXPrefix (string p) {
			Prefix = p;
		}

		public string Prefix { get; set; }
	}

	public class MIVATIXRefreshClass : Attribute {
		public override string ToString ()
		{
			return "Is Refresh Model";
		}
	}

	public class MIVATIXVersionMatch : Attribute {
		public MIVATIXVersionMatch (string versionspec) {
			VersionSpecification = versionspec;
		}

		public string VersionSpecification { get; set; }

		/// <summary>
		/// Like AvailableForFeed, this is evaluated on every read.
		/// </summary>
		public bool IsVersionMatched {
			get {
				return MIVATIXUtility.MatchesVersionSpecification(VersionSpecification);
			}
		}
	}

	public class MIVATIXItemTypeId : Attribute {
		/// <summary>
		/// Stores a numeric item type id for the type it marks.
		/// </summary>
		public MIVATIXItemTypeId (long item_type_id) {
			ItemTypeId = item_type_id;
		}

		public long ItemTypeId { get; set; }
	}
}
