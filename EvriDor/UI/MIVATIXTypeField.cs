/*
 * A lookup field for type entities whose label, value, notes and filter settings are derived from
 * the entity prefix when EntityType is assigned. It holds at most one child control, a subtype
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
	public class MIVATIXTypeField : MIVATIXTextFieldLookup
	{
		public MIVATIXSubtypeField SubtypeField 
		{
			get
			{
				return ChildControls.FirstOrDefault() as MIVATIXSubtypeField;
			}
			set
			{
				// Replaces the whole child list with one entry. A registered control that is not a
				// MIVATIXSubtypeField is stored as null.
				ChildControls = new List<ITMADataControl>{ value };
			}
		}

		public override void RegisterChildControl(ITMADataControl ctrl)
		{
			SubtypeField = ctrl as MIVATIXSubtypeField;
		}

		public override Type EntityType
		{
			get
			{
				return base.EntityType;
			}
			set
			{
				base.EntityType = value;

				// With prefix P, the label is PDescription and the notes are PCode. The load
				// predicate keeps only rows whose PParentId is nil, and the child predicate ties
				// Id to the child's selected object's PParentId.
				var entity_prefix = DataModel.VStatic.For(value).MIVATIXPrefix;
				var parent_id_string = entity_prefix + "ParentId";
				EntityLabelFieldName = entity_prefix + "Description";
				EntityValueFieldName = "Id";
				EntityNotesFieldName = entity_prefix + "Code";

				LabelFieldName = EntityLabelFieldName;
				AdditionalPredicateString = parent_id_string + " = nil";
				PredicateStringFromChild = "Id = %@.SelectedObject." + parent_id_string;
				ShouldUsePredicateOnLoad = true;
			}
		}
	}
}
