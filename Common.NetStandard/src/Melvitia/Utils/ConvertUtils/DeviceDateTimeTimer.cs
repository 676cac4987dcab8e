/*
 * Estimates a device's current clock and reports it about once per second. It adds the difference
 * between the last clock reading from the device and the local time of that reading to the local
 * DateTime.Now. A 50 ms System.Timers.Timer polls this estimate and raises NewTimeEvent only when
 * the seconds field changes. The constructor only sets things up, so Start has to be called before
 * any events arrive. ActualizeLastTimeReaded replaces the offset, which keeps the estimate in step
 * with new readings.
 */
using System;
using System.Timers;

//Таймер для отображения текущего времени
namespace Melvitia.Utils.ConvertUtils
{
    public class DeviceDateTimeTimer : IDisposable
    {
        public class DeviceDateTimeTimerArgs : EventArgs
        {
            public DateTime Time { get; set; }
            public DeviceDateTimeTimerArgs(DateTime time)
            {
                Time = time;
            }
        }

        public DateTime LastTimeReaded { get; private set; }
        public DateTime TimeOfLastReading { get; private set; }

        private Timer timer;

        private DateTime lastValue;//Чтобы событие срабатывало только при смене секунды. 05-10-2017

        public delegate void DeviceDateTimeTimerEventHandler(object sender,DeviceDateTimeTimerArgs e);
        public event DeviceDateTimeTimerEventHandler NewTimeEvent; 

        /// <summary>
        /// lastTimeReaded is the device clock value, and timeOfLastReading is the local
        /// DateTime.Now at the moment it was read.
        /// </summary>
        public DeviceDateTimeTimer(DateTime lastTimeReaded,DateTime timeOfLastReading)
        {
            LastTimeReaded = lastTimeReaded;
            TimeOfLastReading = timeOfLastReading;
            timer = new System.Timers.Timer(50);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread, as Elapsed does for System.Timers.Timer without a
        /// SynchronizingObject, so handlers must switch to the UI thread themselves. For example, a
        /// device read of 12:00:05 at local 12:00:00 makes local 12:00:10.3 show as 12:00:15.3.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var t = (DateTime.Now.Add(LastTimeReaded - TimeOfLastReading));
            // Only the Second component is compared, so the 50 ms polling produces one event for
            // each change of the displayed second.
            if(lastValue.Second != t.Second)//05-10-2017
            {
                lastValue = t;
                if(NewTimeEvent != null)
                {
                    NewTimeEvent(this,new DeviceDateTimeTimerArgs(t));
                }
            }
        }

        public void Start()
        {
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        public void ActualizeLastTimeReaded(DateTime lastTimeReaded,DateTime timeOfLastReading)
        {
            LastTimeReaded = lastTimeReaded;
            TimeOfLastReading = timeOfLastReading;
        }

        /// <summary>
        /// Dispose can be called more than once, because the timer is set to null after it is
        /// released.
        /// </summary>
        public void Dispose()
        {
            if(timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }
    }
}
