/*
 * Toggles a work timer of the configured TimerType on the container's business object and shows an
 * icon saying whether that timer is running. Presses go through PreventDoubleEntry into
 * ToggleTimer, which awaits the toggle, refreshes the icon and then raises both change events. As
 * a data control it holds no value of its own: init only sets the icon, and external value changes
 * are ignored.
 */
using System;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.DataModel.Expression;
using EvriDor.UI;
using Xamarin.Forms;
using PelroDex.DataModel;

namespace PelroDex.UI
{
    public class MIVATIXTimerStartStopButton : MIVATIXVectorButton, ITMADataControl, ITMAUsesLangstring
    {
        /// <summary>
        /// Resolved through MIVATIXWorkTimer.ForTimerType on each icon refresh and each toggle, so
        /// it decides which timer the button reads and switches.
        /// </summary>
        public string TimerType { get; set; } = "WO_TIMER";

        public event EventHandler ControlManipulated;
        public event EventHandler ControlModified;

        public MIVATIXTimerStartStopButton()
        {
            Pressed += async (o, e) =>
            {
                // Presses call ToggleTimer only by way of PreventDoubleEntry, not directly.
                await MIVATIXUtility.PreventDoubleEntry(async () => { await ToggleTimer(); }, 100);
            };
        }

        // ITMADataControl
        public string FieldName { get; set; }
        public bool IsRequired { get; set; }
        public bool UseWhiteIcon { get; set; }
        public ITMABusinessObjectContainer BusinessObjectContainer { get; set; }
        public bool IsDataControlInitCompleted { get; set; }
        public string ScreenName { get; set; }
        public string ControlName { get; set; }

        public MIVATIXLangstring Langstring { get; set; }
        public bool ShouldSuppressAutoDisable { get; set; } = false;


        // AlwaysRequireIfPredicate, SkipValidationIfPredicate have
        // setters that accept a string, since they are defined in the
        // screen file, which can't contain actual object references.
        public string AlwaysRequireIf
        {
            get { return AlwaysRequireIfPredicate.ToString(); }
            set { AlwaysRequireIfPredicate = BooleanOperatorExpression.Parse(value, null); }
        }

        public BooleanOperatorExpression AlwaysRequireIfPredicate
        {
            get; set;
        }

        public string SkipValidationIf
        {
            get { return SkipValidationIfPredicate.ToString(); }
            set { SkipValidationIfPredicate = BooleanOperatorExpression.Parse(value, null); }
        }

        public BooleanOperatorExpression SkipValidationIfPredicate
        {
            get; set;
        }

        /// <summary>
        /// Reruns both init phases, which amounts to refreshing the icon and setting the completion
        /// flag.
        /// </summary>
        public virtual void ReloadControl()
        {
            DataControlInit();
            DataControlInitPhaseTwo();
        }

        public bool DataControlInit()
        {
            SetButtonTitle();
            IsDataControlInitCompleted = true;
            return true;
        }

        public void SetButtonTitle()
        {
            // A business object that is not an ITMATimableObject gives null here, and that null is
            // passed on to IsTimerActiveOnObject.
            ITMATimableObject timableObj = BusinessObjectContainer.BusinessObject as ITMATimableObject;
            var timer = MIVATIXWorkTimer.ForTimerType(TimerType);
            // UseWhiteIcon only picks the icon set; each set has a running and an idle icon.
            if (UseWhiteIcon)
            {
                Source = timer.IsTimerActiveOnObject(timableObj) ? MIVATIXIconSource.TIMER_RUNNING_WHITE : MIVATIXIconSource.TIMER_WHITE;
            }
            else
            {
                Source = timer.IsTimerActiveOnObject(timableObj) ? MIVATIXIconSource.TIMER_RUNNING : MIVATIXIconSource.TIMER;
            }
        }

        public async Task ToggleTimer()
        {
            Page page = MIVATIXUtility.FindContainingPage(this);

            // The toggle is awaited first, so SetButtonTitle reads the new timer state and the
            // events fire only after the icon matches it.
            await MIVATIXWorkTimer.ForTimerType(TimerType).ToggleTimerForObject(page, BusinessObjectContainer.BusinessObject as ITMATimableObject);
            SetButtonTitle();
            ControlManipulated?.Invoke(this, EventArgs.Empty);
            ControlModified?.Invoke(this, EventArgs.Empty);
        }

        // ITMADataControl
        public bool DataControlInitPhaseTwo()
        {
            return true;
        }

        public void DataControlUninit()
        {
            IsDataControlInitCompleted = false;
        }

        /// <summary>
        /// Empty: the button binds no field value, so outside value changes have nothing to update.
        /// </summary>
        public void ExternalChangeValueToObject(object sender, object value)
        {
        }
    }
}
