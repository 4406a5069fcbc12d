/*
 * Models regulatory code sections from a lookup feed as a two-level tree, in which RcsParentId
 * points to a parent section. A section that has no parent is a type, and a section that has a
 * parent is a subtype of that parent.
 */
using System;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
	[MIVATIXFeedName("f_regulatoryCodeSections", null)]
	[MIVATIXFeedCategory("LookupBusinessObjects")]
	[MIVATIXFeedClass("RegulatoryCodeSections")]
	[MIVATIXPrimaryKeyFeedName("rcs_pk")]
	[MIVATIXPrefix("Rcs")]
	[MIVATIXSyncableModel]
	public class MIVATIXRegulatoryCodeSections: MIVATIXBusinessObject
	{
		public MIVATIXRegulatoryCodeSections Parent
		{
			get
			{
				return this.BelongsToLookup<MIVATIXRegulatoryCodeSections>(RcsParentId);
			}
		}

		/// <summary>
		/// Without a parent, this returns the section's own name; with a parent, it returns the
		/// parent's name. For example, a section "Fire" under "Safety" gives "Safety".
		/// </summary>
		[Ignore]
		public string TypeDescription
		{
			get
			{
				if (Parent == null)
				{
					return RcsName;
				}
				else
				{
					return Parent.RcsName;
				}
			}
		}

		/// <summary>
		/// Returns an empty string for a top-level section, so that "Safety" on its own gives the
		/// type "Safety" and no subtype.
		/// </summary>
		[Ignore]
		public string SubTypeDescription
		{
			get
			{
				if (Parent == null)
				{
					return String.Empty;
				} else
				{
					return RcsName;
				}
			}
		}

		[MIVATIXFeedName("rcs_code", null)]
		public string RcsCode { get; set; }
		[MIVATIXFeedName("rcs_name", null)]
		public string RcsName { get; set; }
		[MIVATIXFeedName("rcs_parent_fk", null)]
		public long? RcsParentId { get; set; }
		[MIVATIXFeedName("rcs_rb_fk", null)]
		public long? RcsRbId { get; set; }
		/// <summary>
		/// A new instance starts active until the feed sets the value.
		/// </summary>
		[MIVATIXFeedName("rcs_active", null)]
		public bool RcsActive { get; set; } = true;
	}
}
