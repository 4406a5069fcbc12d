/*
 * Keeps one persisted timer per timer type and tracks which business object it is running against
 * by that object's item type id and id. ForTimerType fetches or creates the timer,
 * StartTimerOnObject and StopTimer set the UTC start and stop times and save at once, and
 * IsRunning and IsTimerActiveOnObject drive the icon, the button text and the toggle.
 * ToggleTimerForObject ties these together: it may ask the user before taking the timer from
 * another object, and it pushes the timed object's detail page so the stopped time can be
 * recorded.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvriDor;
using EvriDor.DataModel;
using Xamarin.Forms;
using EvriDor.UI;

namespace PelroDex.DataModel
{
    // Used for timed objects to get the object being tracked.
    public interface ITMATimableObject : ITMABusinessObject
    {
        /// <summary>
        /// Returns the object that should actually be timed for the given timer type. The timer
        /// stores and compares that returned object, not the one passed in.
        /// </summary>
        ITMATimableObject GetTimedObject(string timertype);
        /// <summary>
        /// Builds the page that records the time of the given timer; RecordTimeForCurrentObject
        /// pushes it.
        /// </summary>
        Page  GetWorkTimerDetailPage(MIVATIXWorkTimer timer);

    }


    /// <summary>
    /// A dependent model with no feed name attributes, so it is kept in the local database only.
    /// </summary>
    [MIVATIXDependentModel]
    public class MIVATIXWorkTimer : MIVATIXBusinessObject
    {
         /// <summary>
         /// Get-or-create by TimerType. When no row matches, a new timer is created, given the type
         /// and saved before it is returned. When rows exist, the first one returned by the query
         /// is used, so a repeated type never creates a second timer here.
         /// </summary>
         static public MIVATIXWorkTimer ForTimerType( string ttype )
        {
            List<object> results 
                = MIVATIXUtility.SharedDbConnection.QueryForRecords(typeof(MIVATIXWorkTimer), "TimerType", ttype);

            if (results.Count == 0)
            {
                MIVATIXWorkTimer timer =
                    MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkTimer>();
                timer.TimerType = ttype;
                timer.SaveBusinessObject(true);
                return timer;
            }
            else
            {
                var res = results[0] as MIVATIXWorkTimer;
                return res;
            }
        }
 

        string _mTimerType;
        public string TimerType {
            get { return _mTimerType; }
            set { _mTimerType = value; }
        }

 

        DateTime? _mStartDate;
        public DateTime? StartDate {
            get { return _mStartDate; }
            set { _mStartDate = value; }
        }

        DateTime? _mStopDate;
        public DateTime? StopDate {
            get { return _mStopDate; }
            set { _mStopDate = value; }
        }

        /// <summary>
        /// Running means started and not yet stopped. A never-started timer and a stopped one both
        /// count as not running.
        /// </summary>
        public bool IsRunning()
        {
            if (StartDate == null) return false;
            if (StopDate != null) return false;
            return true;
        }

        /// <summary>
        /// Uses StopDate when set and the current UTC time otherwise. For example, a start at 10:00
        /// UTC with no stop, read at 10:45 UTC, gives 45 minutes; an unstarted timer gives zero.
        /// </summary>
        public TimeSpan GetWorkTimeSpan()
        {
            if (StartDate != null)
            {
                DateTime start = (DateTime)StartDate;
                DateTime stop = (DateTime)((StopDate != null) ? StopDate : DateTime.UtcNow);
                return stop - start;
            }
            return TimeSpan.Zero;
        }
        /// <summary>
        /// Not stored; it is rebuilt from the two stored ids. The item type id picks the .NET type
        /// from ItemTypeMap and the id is then looked up in the shared connection. Either id
        /// missing gives null.
        /// </summary>
        [Ignore]
        public ITMATimableObject TimedObject { 
            get 
            { 
                if (TimedObjectId == null || TimedObjectItemTypeId == null)
                {
                    return null;
                }
                else
                {
                    System.Type bot = MIVATIXUtility.ItemTypeMap[(int)TimedObjectItemTypeId];
                    var o = MIVATIXUtility.SharedDbConnection.FindById(bot, TimedObjectId) as ITMATimableObject;
                    return o;
                }
            }
            // The value must not be null, since GetTimedObject is called on it. Only the mapped
            // object's item type id and id are kept.
            set
            {
                var t = value;
                t = t.GetTimedObject( TimerType );
                TimedObjectItemTypeId = t.ItemTypeId;
                TimedObjectId = t.Id;
            }
        }

        // PK of the object being timed.
        long ?_mTimedObjectId;
        public long? TimedObjectId { get { return _mTimedObjectId; } set { _mTimedObjectId = value; } }

       /// <summary>
       /// Item type id of the timed object; it must be a key of ItemTypeMap for the getter to
       /// resolve.
       /// </summary>
       long ?_mTimedObjectItemTypeId;
      public long? TimedObjectItemTypeId { get { return _mTimedObjectItemTypeId; } set { _mTimedObjectItemTypeId = value; } }

        double? _mLatitude;
        public double? Latitude {
            get { return _mLatitude; }
            set { _mLatitude = value; }
        }

        double? _mLongitude;
        public double? Longitude {
            get { return _mLongitude; }
            set { _mLongitude = value; }
        }

        /// <summary>
        /// An object not yet in the local database is saved first so that the ids stored next refer
        /// to a local row. Clearing StopDate makes IsRunning true again even on a timer that was
        /// stopped before.
        /// </summary>
        public void StartTimerOnObject( ITMATimableObject obj, double? latitude = null, double? longitude = null )
        {
            MIVATIXBusinessObject bo = obj as MIVATIXBusinessObject;
            if (bo != null)
            {
                if (!bo.IsInLocalDatabase)
                {
                    bo.SaveBusinessObject( true );
                }
            }
            TimedObject = obj;
            Latitude = latitude;
            Longitude = longitude;
            StartDate = DateTime.UtcNow;
            StopDate = null;
            SaveBusinessObject( true );
        }

        /// <summary>
        /// The object is read back after the stop, from the ids that stay stored, so it is the same
        /// object the timer ran on.
        /// </summary>
        public ITMATimableObject StopTimerReturningObject( double? latitude = null, double? longitude = null )
        {
            StopTimer( latitude, longitude );
            return TimedObject;
        }
 
        /// <summary>
        /// Only coordinates actually passed overwrite the stored ones; nulls keep the start
        /// location. It does not check IsRunning, so calling it on a stopped timer moves StopDate
        /// to now.
        /// </summary>
        public void StopTimer(double?latitude = null, double? longitude = null )
        {
            if (latitude != null)
            {
                Latitude = latitude;
            }
            if (longitude != null)
            {
                Longitude = longitude;
            }
            StopDate = DateTime.UtcNow;
            SaveBusinessObject( true );
        }

        /// <summary>
        /// Maps the candidate through GetTimedObject with this timer's type before comparing item
        /// type id and id. An object that maps to the timed one therefore matches even if it is a
        /// different instance.
        /// </summary>
        public bool IsTimerActiveOnObject(ITMATimableObject o)
        {
            if (IsRunning() == false)
            {
                return false;
            }
            if (o == null)
            {
                return false;
            }
            o = o.GetTimedObject(TimerType);
            if (o.ItemTypeId == this.TimedObjectItemTypeId && o.Id == this.TimedObjectId)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Timer type keys to pass to ForTimerType; each key has its own stored timer.
        /// </summary>
        public const string WO_TIMER = "WO_TIMER";
        public const string TRAINING_TIMER = "TRAINING_TIMER";

        /// <summary>
        /// Shows the running icon only when this timer runs on the given object; a timer running
        /// elsewhere still shows the idle icon.
        /// </summary>
        public string GetTimerFilenameForObject(ITMATimableObject o )
        {
            var timerrunning = MIVATIXIconSource.TIMER_RUNNING_WHITE;
            var timer = MIVATIXIconSource.TIMER_WHITE;
            
            // Is the timer that we are talking about running?
            // Is it running against this object?
            if (IsRunning() && IsTimerActiveOnObject(o))
            {
                return timerrunning;
            }
            else
            {
                return timer;
            }
        }

        /// <summary>
        /// Shows "Stop Timer" only while this timer runs on the given object; in every other case,
        /// including a timer running on another object, it offers "Start Timer".
        /// </summary>
        public string GetTimerButtonStringForObject(ITMATimableObject o)
        {
            var startString = MIVATIXUtility.Translate("iPadSystemButtons/btnStartTimer", "Start Timer");
            var stopString = MIVATIXUtility.Translate("iPadSystemButtons/btnStopTimer", "Stop Timer");
            if (IsRunning())
            {
                if (IsTimerActiveOnObject(o))
                {
                    return stopString;
                }
                else
                {
                    return startString;
                }
            }
            else
            {
                return startString;
            }
        }

        /// <summary>
        /// Acts in one of four ways. If the timer is idle, it starts on obj. If it runs on obj, it
        /// is stopped and its time recorded. If it runs with no resolvable object, it is stopped
        /// and restarted on obj. If it runs on another object, the user is asked first.
        /// </summary>
        public async Task ToggleTimerForObject(Page p, ITMATimableObject obj, double ?latitude = null, double ?longitude = null)
        {
            if (IsRunning())
            {   // toggle case 1— this timer was running on us.
                // toggle case 2— the timer was running with no object
                // toggle case # 3— the timer was running on something else
                if (IsTimerActiveOnObject(obj))
                {  // CASE 1
                    // Stop the timer.
                    // Record the time.
                    StopTimer(latitude, longitude);
                    // Stopping has to come first, so the detail page is given a timer that already
                    // has its StopDate.
                    await RecordTimeForCurrentObject(p);
                }
                else
                {
                    // TimedObject is null when either stored id is missing or the lookup finds no
                    // row, and then there is nothing to record time against.
                    if (this.TimedObject == null)
                    {  // CASE 2 - The timer was running with no object, probably from a cancel
                        // Stop the timer
                        // Start the timer on us.
                        StopTimer();
                        // Stopped without coordinates, so the location is not overwritten before
                        // the restart sets it afresh.
                        StartTimerOnObject(obj, latitude, longitude);
                    }
                    else
                    {  // CASE 3 - The timer was running on a different object
                        // confirm if it is ok to take away our timer.
                        var text = MIVATIXUtility.Translate("iPadSystemMessages/lblTimerRunning", "Timer Running");
                        var messageText = MIVATIXUtility.Translate("iPadSystemMessages/msgTimerRunning", "A timer is currently running on another task. Do you want to stop and record time against that task?");
                        var queryOK = MIVATIXUtility.OK_BUTTON_TITLE;
                        var queryCancel = MIVATIXUtility.CANCEL_BUTTON_TITLE;
                        // Maps the alert's bool result to the button title; choosing cancel leaves
                        // the timer running on the other object.
                        var action = await p.DisplayAlert(text, messageText, queryOK, queryCancel) ? queryOK : queryCancel;
                        if (action == queryOK)
                        {
                            // Stop the timer
                            // Record the time, which starts up a detail page.
                            StopTimer(latitude, longitude);
                            // The detail page gets this same timer instance, and
                            // StartTimerOnObject, run right after the push, overwrites its object,
                            // start and stop values.
                            await RecordTimeForCurrentObject(p);

                            // Start the new timer running on us.
                            StartTimerOnObject(obj, latitude, longitude);
                        }
                    }
                }
            }
            else
            {   // Timer was not running, start it on us.
                // A stopped timer also lands here, and StartTimerOnObject replaces its earlier
                // times.
                StartTimerOnObject(obj, latitude, longitude);
            }
        }

        // Record time for this object. There is a new timer now.
        public async Task RecordTimeForCurrentObject(Page p)
        {
            // The object is resolved once and only its own detail page is used. If it cannot be
            // found, an error alert is shown and nothing is pushed.
            var to = TimedObject;
            if (to == null)
            {
                await p.DisplayAlert("Error", "Could not find object for recording time", MIVATIXUtility.OK_BUTTON_TITLE);
                return;
            }
            Page cp = to.GetWorkTimerDetailPage(this);
            await p.Navigation.PushAsync(cp);
        }
	}
}
