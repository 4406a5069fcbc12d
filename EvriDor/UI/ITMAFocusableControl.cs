/*
 * Extends a data control with focus handling: the element to focus next, its own enabled flag,
 * focus and unfocus calls, keyboard next, go and done actions, a focus toolbar view and the
 * keyboard return key type.
 */
using System;
using ReturnType = Xamarin.Forms.ReturnType;
using Xamarin.Forms;

namespace EvriDor.UI
{
    // https://stackoverflow.com/questions/46372961/how-to-implement-next-go-done-attribute-to-form-keyboard-on-xamarin-forms-andr
    public interface ITMAFocusableControl : ITMADataControl
    {
        VisualElement Next { get; set; }
		
		Boolean IsEnabledEvriDor { get; set; }

        bool FocusEvriDor();
        
        void UnfocusEvriDor();

        void PerformNextAction();
        
        void PerformGoAction();
        
        void PerformDoneAction();
        
        View GetFocusToolbar();
        
        ReturnType ReturnType { get; set; }
    }
}
