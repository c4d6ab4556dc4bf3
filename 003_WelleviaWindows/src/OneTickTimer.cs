/*
 * Runs a given action once on the dispatcher after Interval, using a DispatcherTimer that stops
 * itself at its first tick.
 */
using System;
using System.Windows.Threading;

namespace Wellevia.Windows
{
    public class OneTickTimer
    {
        DispatcherTimer m_Timer = new DispatcherTimer();
        Action m_Action;

        public OneTickTimer()
        {
            m_Timer.Tick += new EventHandler( m_Timer_Tick );
        }

        public TimeSpan Interval
        {
            get { return m_Timer.Interval; }
            set { m_Timer.Interval = value; }
        }

        public void Start( Action action )
        {
            if ( action == null ) { throw new ArgumentNullException( "action" ); }

            // Calling Start again replaces the pending action and restarts the full interval.
            if ( m_Timer.IsEnabled ) { Stop(); }

            m_Action = action;
            m_Timer.Start();
        }

        void m_Timer_Tick( object sender, EventArgs e )
        {
            // Stopping before the invoke lets the action call Start to schedule another run.
            Stop();

            m_Action.Invoke();
        }

        public void Stop()
        {
            m_Timer.Stop();
        }
    }
}
