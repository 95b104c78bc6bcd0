/*
 * Holds the single status message shown to the user and clears it five seconds after each new
 * value. Setting Message to a different string raises a change notification and starts the timer;
 * its tick blanks the message and stops the timer. Setting the same string again does nothing, so
 * it neither re-notifies nor extends the timeout.
 */
using System.ComponentModel;
using System;
using System.Windows.Threading;

namespace MetroNote
{
    public class StatusViewModel : INotifyPropertyChanged
    {
        public string UserAgent;
        private string _message;
        private DispatcherTimer timer;
        public StatusViewModel()
        {
            this.timer = new DispatcherTimer();
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
        }
        void timer_Tick(object sender, EventArgs e)
        {
            this.Message = "";
            // Stop must come after the assignment, because setting Message to a new value starts
            // the timer again. In the other order it would keep ticking every five seconds.
            this.timer.Stop();
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (!value.Equals(_message))
                {
                    _message = value;
                    Console.WriteLine("updated message " + _message);
                    NotifyPropertyChanged("Message");

                    // Restarting on each new message gives the latest message a full five seconds.
                    this.timer.Interval = new System.TimeSpan(0, 0, 5);
                    this.timer.Start();
                }
                else
                {
                    Console.WriteLine("skipping message " + _message);
                }
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify the page that a data context property changed
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
