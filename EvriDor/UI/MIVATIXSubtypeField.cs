/*
 * Fills in a database lookup's settings from its parent type field before each initialisation.
 * Settings that are still null are copied from the parent. The query predicates and the label
 * field are built from the entity's prefix, and the base lookup is told that the parent's value is
 * required.
 */
using System;
using EvriDor.DataModel;

namespace EvriDor.UI
{
    /// <summary>
    /// A lookup widget tied to an existing type;
    /// Presents available options in the database whose ParentID is equal to the actual object ID of the parent field
    /// </summary>
    public class MIVATIXSubtypeField : MIVATIXTextFieldLookup
    {
        public MIVATIXTypeField TypeField { get { return ParentControl as MIVATIXTypeField; } set { ParentControl = value; } }

        /// <summary>
        /// Defaults are applied first so the base initialisation sees the completed settings.
        /// </summary>
        public override bool DataControlInit()
        {
            SetupDefaultAttributes();
            return base.DataControlInit();
        }

        private void SetupDefaultAttributes()
        {
            // TypeField must be a type field set as ParentControl before initialisation, or this
            // line throws.
            Type entity = TypeField.EntityType;
            string prefix = VStatic.For(entity).MIVATIXPrefix;
            // With a prefix "Xx", the predicates become "XxParentId != nil" and "XxParentId = %@",
            // and the label field becomes "XxsDescription".
            string predicate = prefix + "ParentId";

            if (FieldName == null)
            {
                FieldName = TypeField.FieldName;
            }

            if (ControlName == null)
            {
                // Every "Type" in the name is replaced, so "AssetType" becomes "AssetSubType".
                ControlName = TypeField.ControlName.Replace("Type", "SubType");
            }

            if (EntityType == null)
            {
                EntityType = entity;
            }

            if (EntityLabelFieldName == null)
            {
                EntityLabelFieldName = TypeField.EntityLabelFieldName;
            }
            
            if (EntityValueFieldName == null)
            {
                EntityValueFieldName = TypeField.EntityValueFieldName;
            }

            if (EntityNotesFieldName == null)
            {
                EntityNotesFieldName = TypeField.EntityNotesFieldName;
            }

            if (AdditionalPredicateString == null)
            {
                AdditionalPredicateString = predicate + " != nil";
            }

            if (PredicateStringFromParent == null)
            {
                PredicateStringFromParent = predicate + " = %@";
            }

            if (LabelFieldName == null)
            {
                LabelFieldName = prefix + "sDescription";
            }

            // These two flags are set on every call, unlike the settings above, which are filled
            // only while null.
            IsParentControlValueRequired = true;
            ShouldUsePredicateOnLoad = true;
        }
    }
}
