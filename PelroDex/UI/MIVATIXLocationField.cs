/*
 * Keeps a typed location code in step with a set of facility, building, floor and area lookup
 * controls, in both directions. PerformCoordinatingActivities must run once the business object is
 * available. It reads the object's prefix and fills unset properties on each lookup to chain them:
 * facility feeds building, building feeds floor and area, and floor also feeds area. It then
 * registers this field as a notification listener. When the user edits the code and leaves the
 * entry, SetRelatedFields splits it into a building code and an area number and pushes them into
 * the lookups, while changes to the building or area controls make InferValue rebuild the code
 * from them instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PelroDex.DataModel;
using EvriDor;
using EvriDor.UI;
using EvriDor.DataModel;

namespace PelroDex.UI
{
    public class MIVATIXLocationField : MIVATIXEntry, ITMACoordinatingControl, ITMANotificationListener
    {
        public MIVATIXTextFieldLookup FacilityField { get; set; }
        public MIVATIXTextFieldLookup BuildingField { get; set; }
        public MIVATIXTextFieldLookup FloorField { get; set; }
        public MIVATIXTextFieldLookup AreaField { get; set; }
        public MIVATIXEntry AreaTextField { get; set; }

        /// <summary>
        /// Snapshot of Text taken on focus; the unfocus handler compares against it, so leaving the
        /// entry without an edit runs no lookup and marks nothing changed.
        /// </summary>
        protected string originalValue;

        /// <summary>
        /// Raised once a location has been resolved: right away when offline, or after the server
        /// area pull returns exactly one area.
        /// </summary>
        public event EventHandler LocationSet;

        public MIVATIXLocationField()
        {
            EntryField.Unfocused += MIVATIXLocationField_Unfocused;
            EntryField.Focused += MIVATIXLocationField_Focused;
        }

        private void MIVATIXLocationField_Focused(object sender, FocusEventArgs e)
        {
            originalValue = Text;
        }

        private void MIVATIXLocationField_Unfocused(object sender, FocusEventArgs e)
        {
            if (originalValue == Text)
            {
                return;
            }
            // Parsing and lookups run here, once per edit, rather than on every keystroke.
            SetRelatedFields();
            BusinessObjectContainer.BusinessObjectDidChange(true);
        }

        /// <summary>
        /// Copies each default onto obj by property name, but only where the current value is null
        /// or a boolean. Strings or objects already given a value are kept. A bool property always
        /// has a value, so any bool key in defaults always overwrites it.
        /// </summary>
        public void SetChildDefaults(object obj, Dictionary<string, object> defaults)
        {
            foreach (KeyValuePair<string, object> entry in defaults)
            {
                object currValue = MIVATIXUtility.GetPropertyGeneric(obj, entry.Key);
                if (currValue == null || currValue.GetType() == typeof(bool)) // accidentally defaulted when it shouldn't have been
                {
                    MIVATIXUtility.SetPropertyGeneric(obj, entry.Key, entry.Value);
                }
            }

        }

        /// <summary>
        /// With this empty override, typing alone does nothing; the location is resolved only when
        /// focus leaves the entry.
        /// </summary>
        protected override void MIVATIXEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            //DO NOT SET THE RELATED FIELDS HERE
        }

        public override void ReceiveChangeNotification(object o, object notifSelectedObject, object notifSelectedValue, string notifSelectedLabel, MIVATIXNotificationListenerEntry n)
        {
            // Facility and floor changes are ignored here; only the controls that make up the
            // code, building plus area, cause it to be rebuilt.
            if (o == BuildingField || o == AreaField || o == AreaTextField)
            {
                InferValue();
            }
        }

        public void PerformCoordinatingActivities()
        {
            // Reads BusinessObjectContainer.BusinessObject, so the business object must be set
            // before this is called; the prefix is put in front of each bound field name.
            string prefix = BusinessObjectContainer.BusinessObject.MIVATIXPrefix;
            if (FieldName == null)
            {
                FieldName = prefix + "UnitNumber";
            }
            if (ControlName == null)
            {
                ControlName = "txtLocationID";
            }

            if (FacilityField != null)
            {
                Dictionary<string, object> facilityInitValues = new Dictionary<string, object>
                {
                    { "FieldName", prefix + "FdId" },
                    { "ControlName", "txtFacilityName" },
                    { "EntityTypeName", "PelroDex.DataModel.MIVATIXFacility"},
                    { "LabelFieldName", "FdName"},
                    { "EntityLabelFieldName", "FdName"},
                    { "EntityNotesFieldName", "FdCode"}, //FdCode or FdDescription
                    { "AdditionalPredicateString", "FdActive == 1" }
                };
                SetChildDefaults(FacilityField, facilityInitValues);
            }
            if (BuildingField != null)
            {
                // Buildings are filtered by the value in FacilityField through a %@ placeholder,
                // the same placeholder form that the Parse call in SetRelatedFields fills from an
                // argument array, and a facility value is required.
                Dictionary<string, object> buildingInitValues = new Dictionary<string, object>
                {
                    { "ParentControl", FacilityField},
                    { "FieldName", prefix + "FbId" },
                    { "ControlName", "txtBuilding" },
                    { "EntityTypeName", "PelroDex.DataModel.MIVATIXBuilding"},
                    { "LabelFieldName", "FbName"},
                    { "EntityLabelFieldName", "FbName"},
                    { "EntityNotesFieldName", "FbCode"}, //FbCode or FbDescription or FbProperty
                    { "AdditionalPredicateString", "((FbActive = 1) and (FdActive = 1))"},
                    { "PredicateStringFromParent", "FbFdId = %@"},
                    { "IsParentControlValueRequired", true},
                };
                SetChildDefaults(BuildingField, buildingInitValues);
            }
            if (FloorField != null)
            {
                Dictionary<string, object> floorInitValues = new Dictionary<string, object>
                {
                    { "ParentControl", BuildingField},
                    { "FieldName", prefix + "FfId" },
                    { "ControlName", "txtFloor" },
                    { "EntityTypeName", "PelroDex.DataModel.MIVATIXFloor"},
                    { "LabelFieldName", "FfCode"},
                    { "EntityLabelFieldName", "FfCode"},
                    { "EntityNotesFieldName", "FfDescription"},
                    { "AdditionalPredicateString", "FfActive = 1"},
                    { "PredicateStringFromParent", "FfFbId = %@"},
                    { "IsParentControlValueRequired", true},
                };
                SetChildDefaults(FloorField, floorInitValues);
            }
            if (AreaField != null)
            {
                // Area is narrowed by both building and floor, shows the prefixed room-number
                // field as its label, and is flagged to search remotely only.
                Dictionary<string, object> areaInitValues = new Dictionary<string, object>
                {
                    { "ParentControl", BuildingField},
                    { "SecondaryParentControl", FloorField},
                    { "FieldName", prefix + "FuId" },
                    { "ControlName", "txtArea" },
                    { "EntityTypeName", "PelroDex.DataModel.MIVATIXArea"},
                    { "LabelFieldName", prefix + "RoomNumber"},
                    { "EntityLabelFieldName", "FuRoomNumber"},
                    { "EntityNotesFieldName", "FuDescription"},
                    { "AdditionalPredicateString", "FullActive = 1"},
                    { "PredicateStringFromParent", "FuFbId = %@"},
                    { "PredicateStringFromSecondaryParent", "FuFfId = %@"},
                    { "IsParentControlValueRequired", true},
                    { "SearchRemoteOnly", true }
                };
                SetChildDefaults(AreaField, areaInitValues);
            }

            // Registering on the building, area and area-text controls is what routes their
            // changes into ReceiveChangeNotification and on to InferValue.
            BuildingField.NotificationListeners.Add(new MIVATIXNotificationListenerEntry { Target = this });
            if (AreaField != null)
            {
                AreaField.NotificationListeners.Add(new MIVATIXNotificationListenerEntry { Target = this });
            }
            if (AreaTextField != null)
            {
                AreaTextField.NotificationListeners.Add(new MIVATIXNotificationListenerEntry { Target = this });
            }
        }

        /// <summary>
        /// Sets each related control to null, from area up to facility and then the area text, with
        /// this field as sender; used when the code cannot be resolved.
        /// </summary>
        public void ClearRelatedFields()
        {
            AreaField?.ExternalChangeValueToObject(this, null);
            FloorField?.ExternalChangeValueToObject(this, null);
            BuildingField?.ExternalChangeValueToObject(this, null);
            FacilityField?.ExternalChangeValueToObject(this, null);
            AreaTextField?.ExternalChangeValueToObject(this, null);
        }

        public void SetRelatedFields()
        {
            string notFoundNotFoundString = MIVATIXUtility.Translate("iPadSystemMessages", "msgInvalidLocationSelection", "Facility/Building not found - no access, inactive or invalid");
            string titleText = MIVATIXUtility.Translate("iPadSystemMessages", "titleInvalidSelection", "Invalid Selection");
            
            // The raw text is stored on the business object before any check, so it stays even
            // when the lookups are then cleared.
            MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, Text);

            //here we assume the convention of these uids being area-building-floor-... this will break so easily
            List<string> locationBits = Text.Split(new Char[] { '-' }).ToList();

            // A code with no hyphen, such as "B1", cannot hold both a building and an area part,
            // so it is rejected at once.
            if (locationBits.Count < 2)
            {
                MIVATIXUtility.DisplayAlert(this, titleText, notFoundNotFoundString, "OK");
                ClearRelatedFields();
                return;
            }
            // Tries the longest building prefix first and always leaves at least the last piece as
            // the area. For "B1-2-101" the first try is building "B1-2" with area "101"; if that
            // does not match exactly one active building, the next is building "B1" with area
            // "2-101".
            for (int building_seperator = locationBits.Count-2; building_seperator >= 0; building_seperator--)
            {
                string building_number = string.Join("-", locationBits.GetRange(0, building_seperator + 1));

                MIVATIXFetchRequest buildingRequest = new MIVATIXFetchRequest();
                buildingRequest.RecordType = typeof(MIVATIXBuilding);
                buildingRequest.Predicate = EvriDor.DataModel.Expression.BooleanOperatorExpression.Parse("(FbActive = 1) and (FbCode =~ %@)", new object[] { building_number });

                List<object> matchingBuildingObjects = buildingRequest.ExecuteRequest();

                // Zero or several matching buildings both fall through to the next shorter prefix;
                // only a single match is accepted.
                if (matchingBuildingObjects.Count == 1)
                {
                    MIVATIXBuilding matchedBuilding = (matchingBuildingObjects.First() as MIVATIXBuilding);
                    string area_number = string.Join("-", locationBits.GetRange(building_seperator + 1, locationBits.Count - ((building_seperator + 1))));

                    // Facility and building get ids from the matched building, while the area gets
                    // only a label string at this point.
                    FacilityField?.ExternalChangeValueToObject(this, matchedBuilding.FbFdId);
                    BuildingField.ExternalChangeValueToObject(this, matchedBuilding.Id);

                    AreaField?.ExternalChangeLabelToString(this, area_number);
                    AreaTextField?.ExternalChangeValueToObject(this, area_number);

                    // When online, the area pull runs on a background task and its result is
                    // handled on the main thread, where alerts and control updates are made. The
                    // method then returns without raising LocationSet itself.
                    if (MIVATIXUtility.IsNetworkReachable())
                    {
                        Task.Run(async () =>
                        {
                            List<MIVATIXArea> area_results = await MIVATIXArea.PullArea(matchedBuilding.Id, area_number);


                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Several or no areas only raise an alert; the building and area
                                // label set above stay in place and LocationSet is not raised.
                                if (area_results.Count > 1)
                                {
                                    string tooManyReturnedString = MIVATIXUtility.Translate("iPadSystemMessages", "msgInvalidAreaTooManyReturned", "Area lookup has found multiple areas. Please use the Area # field to select an area.");
                                    MIVATIXUtility.DisplayAlert(this, titleText, tooManyReturnedString, "OK");
                                }
                                else if (area_results.Count == 0)
                                {
                                    string areaNotFoundNotFoundString = MIVATIXUtility.Translate("iPadSystemMessages", "msgInvalidAreaSelection", "Building / Area not found - no access or invalid");
                                    MIVATIXUtility.DisplayAlert(this, titleText, areaNotFoundNotFoundString, "OK");
                                }

                                else
                                {
                                    MIVATIXArea area = area_results.First();
                                    // A single result is selected in the area lookup and, if it
                                    // has a floor, that floor's id and code are pushed into
                                    // FloorField.
                                    AreaField?.SelectFeedObject(area);

                                    if (area.FuFfId != null)
                                    {
                                        FloorField?.ExternalChangeValueToObject(this, area.FuFfId);
                                        FloorField?.ExternalChangeLabelToString(this, area.FfCode);

                                    }

                                    LocationSet?.Invoke(this, EventArgs.Empty);
    
                                }
                            });
                        });
                        return;
                    }
                    // Offline, the location counts as set with only the building and the area
                    // label filled.
                    LocationSet?.Invoke(this, EventArgs.Empty);

                    return;
                }
            }
            // Reached when no prefix matched exactly one building: the alert is shown and the
            // related controls are emptied.
            MIVATIXUtility.DisplayAlert(this, titleText, notFoundNotFoundString, "OK");
            ClearRelatedFields();
            return;
        }

        /// <summary>
        /// Rebuilds the code as building code, hyphen, area label: building code "B1" and area
        /// "101" give "B1-101". The area label comes from AreaField when present, else from
        /// AreaTextField's text. If the building, its code or the label is missing, the text
        /// becomes empty, and that empty value is still written to the business object and flagged
        /// as a change.
        /// </summary>
        public void InferValue()
        {
            MIVATIXBuilding building = MIVATIXUtility.SharedDbConnection.FindById(typeof(MIVATIXBuilding), BuildingField.SelectedValue) as MIVATIXBuilding;
            string selected_area_label = AreaField == null ? AreaTextField.Text : AreaField.SelectedLabel;
            
            string newText = "";
            if (building != null && !String.IsNullOrWhiteSpace(building.FbCode) && !String.IsNullOrWhiteSpace(selected_area_label))
            {
                newText = building.FbCode + "-" + selected_area_label;

            }
            Text = newText;
            MIVATIXUtility.SetPropertyGeneric(BusinessObjectContainer.BusinessObject, FieldName, newText);
            BusinessObjectContainer.BusinessObjectDidChange(true);
        }
    }
}
