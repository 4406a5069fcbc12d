#pragma warning disable 1591
namespace EvriDor.UI
{
    public static class MIVATIXIconSource
    {
        /// <summary>
        /// These fields are static but neither readonly nor const, so any code can reassign a name
        /// at runtime, and every later read sees the new value.
        /// </summary>
        public static string ADVANCED_OPTIONS_FILLED = "advanced_options_filled";
        public static string ADVANCED_OPTIONS_OUTLINE = "advanced_options_outline";
        public static string ALERT = "alert";
        public static string ALERT_WARRANTY = "alert_warranty";
        public static string BARCODE_WHITE = "barcode_white";
        public static string CALENDAR_ADD = "calendar_add";
        public static string CALENDAR_ADD_FILLED = "calendar_add_filled";
        public static string CALENDAR_REMOVE = "calendar_remove";
        public static string CALENDAR_REMOVE_FILLED = "calendar_remove_filled";
        public static string CHEVRON_LEFT = "chevron_left";
        public static string CHEVRON_RIGHT = "chevron_right";
        public static string CHEVRON_RIGHT_DISABLED = "chevron_right_disabled";
        public static string COPY_WHITE = "copy_white";
        public static string ELLIPSIS = "ellipsis";
        public static string ELLIPSIS_DISABLED = "ellipsis_disabled";
        public static string EXPAND_WHITE = "expand_white";
        public static string GENERAL_INSP_WHITE = "general_insp_white";
        public static string LABOR_ACTIVE_TIMER = "labor_active_timer";
        public static string LABOR_NEEDS_TIMER = "labor_needs_timer";
        public static string MORE_INFO_WHITE = "more_info_white";
        public static string SERVICE_INTERRUPT = "service_interrupt";
        public static string TIMER = "timer";
        public static string TIMER_WHITE = "timer_white";
        public static string TIMER_RUNNING = "timer_running";
        public static string TIMER_RUNNING_WHITE = "timer_running_white";
        public static string ZOOM_BAR = "zoom_bar";
    }
}
