using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;

namespace EvriDor.UI
{
	/// <summary>
	/// A BusinessObjectView is a container for widgets that convert to and from a business object (which is a C# object form
	/// of a table row.
	/// </summary>
	public class MIVATIXBusinessObjectView : ContentView, ITMABusinessObjectContainer, ITMADataControl, ITMAUsesLangstring, ITMACoordinatingControl
	{
		public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

		/// <summary>
		/// Access to the control hierarchy.
		/// </summary>
		public IEnumerable <ITMADataControl> DataControls {
			get {
				return DataControlsInternal;
			}
		}

		/// <summary>
		/// This supports MIVATIXFormLabel editing by busines object state. Not used as often as it should be.
		/// </summary>
		public IList<ITMADataControl> EditModeManagedControls { get; set; }

		/// <summary>
		/// Determines whether if the DisableWhenBusy is applied to the control, and then it should be ignored. Used sometimes as a workaround because AbstractDataWidget.DataControlInit sets
		/// IsEnabled whenever the user maniupulates it.
		/// </summary>
		public bool ShouldSuppressAutoDisable { get; set; }

		/// <summary>
		/// Unsupported for view today.
		/// </summary>
		public string AlwaysRequireIf
		{
			get
			{
				return AlwaysRequireIfPredicate.ToString();
			}
			set
			{
				AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value);
			}
		}

		/// <summary>
		/// Unsupported for view today.
		/// </summary>
		public BooleanOperatorExpression AlwaysRequireIfPredicate { get; set; }

		/// <summary>
		/// Unsupported for view today.
		/// </summary>
		public string SkipValidationIf
		{
			get
			{
				return SkipValidationIfPredicate.ToString();
			}
			set
			{
				SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value);
			}
		}

		/// <summary>
		/// Unsupported for view today.
		/// </summary>
		public BooleanOperatorExpression SkipValidationIfPredicate { get; set; }


		private MIVATIXBusinessObject InternalBusinessObject { get; set; }
		

		/// <summary>
		/// OnBusinessObjectPropertyChanged runs only when the stored value actually changes, so
		/// assigning the same object again does not re-run DataControlInit.
		/// </summary>
		public static readonly BindableProperty BusinessObjectProperty = BindableProperty.Create("BusinessObject", typeof(MIVATIXBusinessObject), typeof(MIVATIXBusinessObjectView), null, 
			BindingMode.OneWay, null, OnBusinessObjectPropertyChanged, null, null, null);

		public virtual MIVATIXBusinessObject BusinessObject
		{
			get { return (MIVATIXBusinessObject)GetValue(BusinessObjectProperty); }
			// The bindable property fires DataControlInit before AfterBusinessObjectAssignment
			// runs, so overrides of the hook see controls already set up for the new object.
			set { 
				SetValue(BusinessObjectProperty, value);
				AfterBusinessObjectAssignment();
			}
		}

		public void PerformCoordinatingActivities()
		{
			ResetupFields();
		}

		public virtual void AfterBusinessObjectAssignment()
		{
		}

		public static void OnBusinessObjectPropertyChanged(BindableObject obj, object oldval, object newval)
		{
			var sp = obj as MIVATIXBusinessObjectView;
			if (sp != null)
			{
				sp.DataControlInit();
			}
		}

		/// <summary>
		/// Null means no local override: IsEditMode then follows the container, and with no
		/// container it counts as edit mode.
		/// </summary>
		private bool? isEditMode { get; set; }

		/// <summary>
		/// Container is edit mode is one determining characteristic of disabling/displaying certain kinds of fields.
		/// </summary>
		public bool IsEditMode { 
			get {
				if (isEditMode == null)
				{
					return BusinessObjectContainer == null || BusinessObjectContainer.IsEditMode;
				}
				else
				{
					return isEditMode ?? true;
				}
			}
			set
			{
				isEditMode = value;
			}
		}
		public string FieldName { get; set; }
		public bool IsRequired { get; set; }

		/// <summary>
		/// Containers mostly pass through to their container, the view inside of them.
		/// </summary>
		public ITMABusinessObjectContainer BusinessObjectContainer { get; set; }

		public bool IsDataControlInitCompleted { get; set; }
		public string ScreenName { get; set; }
		public string ControlName { get; set; }
		public MIVATIXLangstring Langstring { get; set; }

		public event EventHandler BusinessObjectModifiedAction;

		/// <summary>
		/// Propagates upward first, then raises the local event; HasChanges is set only when
		/// has_changes is true, so passing false never clears an existing flag.
		/// </summary>
		public virtual void BusinessObjectDidChange(bool has_changes = true)
		{
			if (BusinessObjectContainer != null) {
				BusinessObjectContainer.BusinessObjectDidChange (has_changes);
			} 
			if (has_changes) {
				if (BusinessObjectModifiedAction != null) {
					BusinessObjectModifiedAction (BusinessObject, EventArgs.Empty);
				}
			}
			if (BusinessObject != null && has_changes) {
				BusinessObject.HasChanges = true;
			}
		}

        /// <summary>
        /// A set, so a control registered both by its own container setter and by the gathering
        /// pass in DataControlInit is held once.
        /// </summary>
        protected HashSet<ITMADataControl> DataControlsInternal
        {
            get;
            set;
        } = new HashSet<ITMADataControl>();


        public void RegisterDataControl(ITMADataControl ctrl)
        {
			DataControlsInternal.Add(ctrl);
        }

		public virtual void ReloadControl()
		{
			DataControlInit();
			DataControlInitPhaseTwo();
		}

		/// <summary>
		/// Assigning BusinessObject here re-enters DataControlInit through the property-changed
		/// callback whenever the child object differs from the current one, so the setup below can
		/// run twice for one call.
		/// </summary>
		public bool DataControlInit()
		{
            MIVATIXUtility.SetLangstringOnObject (this);
			if (!string.IsNullOrWhiteSpace(FieldName))
			{
				// With a FieldName, this view shows a child object read from the container's
				// object; a missing container, object or non-object value yields null.
				BusinessObject = BusinessObjectContainer?.BusinessObject?.GetPropertyGeneric(FieldName) as MIVATIXBusinessObject;
			}
			List<ITMADataControl> collection_inner = new List<ITMADataControl>();
			MIVATIXUtility.GatherDataComponents(this, Content, collection_inner);
			foreach (var tmaw in collection_inner)
			{
				DataControlsInternal.Add(tmaw);
			}
			// Runs after gathering so SetupFieldsForContainer sees every nested data control.
			ResetupFields();
			IsDataControlInitCompleted = true;
			return true;
		}

        public virtual void ResetupFields()
        {
            MIVATIXUtility.SetupFieldsForContainer(this);
        }


		public bool DataControlInitPhaseTwo()
		{
			return true;
		}

		public void DataControlUninit()
		{
			IsDataControlInitCompleted = false;
		}

		public void ExternalChangeValueToObject(object sender, object value)
		{
		}

		public List<MIVATIXBusinessObject> AdditionalManagedObjects { get; set; } = new List<MIVATIXBusinessObject>();
	}

}
