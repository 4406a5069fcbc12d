/*
 * Implements a lookup field that holds several selected business objects at once. The selection is
 * kept in two forms: SelectedValue is a comma-joined string of each object's EntityValueFieldName
 * value, and SelectedObjects holds the objects themselves. SelectFeedObjects builds the string
 * from the objects, and SetValueFromString resolves the objects from the string through
 * ObjectForValue. Changes end in AfterModification, which pushes the value, refreshes the shown
 * text and revalidates. The list page toggles items through IsObjectSelected, AddObjectToSelection
 * and RemoveObjectFromSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using EvriDor.DataModel;
using System.Threading.Tasks;

namespace EvriDor.UI
{
	public class MIVATIXMultiValueSelectField : MIVATIXTextFieldLookup, ITMADataControl, ITMAUsesLangstring
	{
		public MIVATIXMultiValueSelectField() : base()
		{

			// Waits one second on the main thread so the widths are measured. It then narrows the
			// text control to leave room for the drop-down button plus 30 units: a stack of 300
			// with a 40-wide button allows 230. IsRPGo picks the same control that
			// SetTextFromSelectedObjects writes to.
			MIVATIXUtility.RunOnMainThreadAfterDelay(1000, () =>
			{
				var adjusted_width = InternalStackLayout.Width - (DropDownButton.IsVisible ? (DropDownButton.Width + 30) : 0);

				if (MIVATIXUtility.IsRPGo)
				{
					if (ResultsLabel.Width > adjusted_width)
					{
						ResultsLabel.WidthRequest = adjusted_width;
					}
				}
				else
				{
					if (EntryField.Width > adjusted_width)
					{
						EntryField.WidthRequest = adjusted_width;
					}
				}
			});
		}

		public List<MIVATIXBusinessObject> SelectedObjects { get; set; }
		public override bool CanSelectMultiple
		{
			get
			{
				return true; 
			}
		}

		public IEnumerable<string> SelectedObjectValueList
		{
			get
			{
				var vals = SelectedValue as string; 
				if(vals != null)
				{
					// The split does no trimming, so "a, b" yields " b". An empty string yields
					// one empty entry.
					return vals.Split(','); 
				}

				else
				{
					return new List<string>();
				}
			}
		}

		public IEnumerable<int> SelectedObjectIdList
		{
			get
			{
				if (SelectedValue == null) return new List<int>();
				var vals = SelectedValue.ToString().Split(',');
				var res = new List<int>();
				foreach (var s in vals)
				{
				    // Blank entries are skipped, so "3,,4" gives 3 and 4. Any other non-numeric
				    // entry makes int.Parse throw.
				    if (!string.IsNullOrWhiteSpace(s))
				    {
				        res.Add(int.Parse(s));
				    }
				    
				}
				return res; 
			}
		}

		protected override async Task ActivateDropDown()
		{
			var vc = new MIVATIXMultiValueSelectListPage();
			vc.LookupField = this;
			await this.Navigation.PushAsync(vc);
		}

		public override void SelectFeedObject(MIVATIXBusinessObject obj, bool full_effect = true, bool from_user_interaction = false)
		{
		    
			// Replaces the whole selection with this single object. SelectFeedObjects already runs
			// AfterModification, and full_effect runs it once more.
			SelectFeedObjects(new List<MIVATIXBusinessObject> { obj });
			if(full_effect == true)
			{
				AfterModification(); 
			}
		}

		public void SelectFeedObjectIds(IEnumerable<int> objidlist)
		{
		    DidUserChangeValues = true; 
			// Ids are stored as given; SelectedObjects is rebuilt from them, so the displayed text
			// follows the new selection.
			SetValueFromString(string.Join(",", objidlist));
			AfterModification(); 
		}

		public void AddObjectToSelection(MIVATIXBusinessObject obj)
		{
			// SelectedObjects must already be a list. SetValueFromString and SelectFeedObjects set
			// it, for example during DataControlInit.
			SelectedObjects.Add(obj);
			DidModifySelectedObjects(); 
			
		}

		protected void DidModifySelectedObjects()
		{
			// Rebuilds SelectedValue from the edited list. SelectFeedObjects copies the list into
			// a new one before iterating, so passing SelectedObjects itself works.
			SelectFeedObjects(SelectedObjects); 
			AfterModification(); 
		}

		public void RemoveObjectFromSelection(MIVATIXBusinessObject obj)
		{
			SelectedObjects.Remove(obj);
			DidModifySelectedObjects();
		}

		public void SelectFeedObjects(IEnumerable<MIVATIXBusinessObject> objs)
		{
		    DidUserChangeValues = true; 
			SelectedObjects = new List<MIVATIXBusinessObject>(objs);
			var vals = new List<string>(); 
			foreach (var obj in SelectedObjects)
			{
				vals.Add(MIVATIXUtility.GetPropertyAsString(obj, EntityValueFieldName)); 
			}
			SelectedValue = string.Join(",", vals); 
			AfterModification(); 
		}

		protected void AfterModification()
		{
			PushValueChanges(this.DidUserChangeValues); 
			SetTextFromSelectedObjects();
			ValidateAndUpdateLook();
		}

		public override bool DataControlInit()
		{
			if (string.IsNullOrWhiteSpace(EntityLabelFieldName))
			{
				EntityLabelFieldName = EntityValueFieldName; 
			}

			// Default value
			SetValueFromString(MIVATIXUtility.GetPropertyAsString(BusinessObjectContainer.BusinessObject, this.FieldName));

			MIVATIXUtility.SetLangstringOnObject(this);
			// The field is visible only when a langstring exists and marks it visible. A missing
			// langstring hides the field.
			base.IsVisible = this.Langstring?.IsVisible == true; 

			ManageEnableDisableFeatures(); 
			this.IsDataControlInitCompleted = true;
			ValidateAndUpdateLook();
			return true;
		}

		public bool IsObjectSelected(object o)
		{
			var x = o as MIVATIXBusinessObject;
			if (x == null) return false;
			return IsObjectSelected(x);
		}

		public bool IsObjectSelected(MIVATIXBusinessObject obj)
		{
			bool selected = false;
			// For an Id value field, the comparison is numeric through SelectedObjectIdList.
			// Otherwise strings are compared, and an object with a blank value never counts as
			// selected.
			if (this.EntityValueFieldName == "Id")
			{
				foreach (int objidinmylist in SelectedObjectIdList)
				{
					if (objidinmylist == obj.Id)
					{
						selected = true; 
					}
				}
			}
			else
			{
				foreach (string valinmyvaluelist in this.SelectedObjectValueList)
				{
					string objval = MIVATIXUtility.GetPropertyAsString(obj, EntityValueFieldName);
					if (!string.IsNullOrWhiteSpace(objval) && objval == valinmyvaluelist)
					{
						selected = true;
					}
				}
			}
			return selected; 
		}

		public void SetTextFromSelectedObjects()
		{
			var labels = new List<string>(); 
			foreach(var obj in SelectedObjects)
			{
				labels.Add(MIVATIXUtility.GetPropertyAsString(obj, EntityLabelFieldName)); 
			}
			// Labels are joined with ", " for display, while the stored values use a bare ",".
			string txt = string.Join(", ", labels); 
			if(MIVATIXUtility.IsRPGo == false)
			{
				this.EntryField.Text = txt;
			}
			else
			{
				ResultsLabel.Text = txt;
			}
        }

		public void SetValueFromString(string val)
		{
			var selectedObjs = new List<MIVATIXBusinessObject>();
			if (val != null)
			{
				var valSplit = val.Split(',');

				foreach (var v in valSplit)
				{
					// Values with no matching object are left out of SelectedObjects but stay in
					// SelectedValue. With "5,9" and no object for 9, the string keeps both values
					// while the list holds one object.
					MIVATIXBusinessObject obj = ObjectForValue(v);
					if (obj != null)
					{
						selectedObjs.Add(obj);
					}
				}
			}
			SelectedValue = val; 
			SelectedObjects = selectedObjs;
			SetTextFromSelectedObjects();
		}

		public override void ExternalChangeValueToObject(object sender, object value)
		{
			if(value == null)
			{
				ExternalChangeValueToString("");
				return; 
			}
			var tpe = value.GetType();
			// Numbers and strings are treated as a comma list of values, and null clears the
			// selection through the empty string. Any other value goes to the base class, and a
			// business object then becomes the only entry in SelectedObjects.
			if(tpe == typeof(long) || tpe == typeof(Nullable<long>) || tpe == typeof(int) || tpe == typeof(Nullable<int>) || tpe == typeof(string))
			{
				ExternalChangeValueToString(value.ToString());
				return; 
			}
			base.ExternalChangeValueToObject(sender, value);

			var newObj = value as MIVATIXBusinessObject;
			if(newObj != null)
			{
				SelectedObjects.Clear();
				SelectedObjects.Add(newObj); 
			}
		}

		public void ExternalChangeValueToString(string val)
		{
			SetValueFromString(val);
            DidUserChangeValues = true; 
			// Unlike AfterModification, this pushes with false and also tells the container that
			// its business object changed.
			PushValueChanges(false); 
            ValidateAndUpdateLook(); 
			BusinessObjectContainer.BusinessObjectDidChange(true); 
		}
	}
}
