using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Simulator
{
    /// <summary>
    /// Static trace logger; messages go to Trace with the simulation clock time and caller names.
    /// </summary>
    public class Log
    {
        //Settings

        //bool used by external classes
        public static bool TraceAll = false;
        //Simulator reference in order to get time
        private static Simulation simObject;

        //constructor, wont happen since no instances of this class are used.
        private Log()
        {}

        /// <summary>
        /// Until this is set, log lines carry "--:--" instead of simulation time.
        /// </summary>
        static public Simulation SimulationObject
        {
            set
            {
                simObject = value;
            }
        }

        /// <summary>
        /// Start Trace with specified file.
        /// </summary>
        /// <param name="filename">The path and filename to the log file</param>
        static public void Start(string filename)
        {
            // Any failure here is swallowed, so logging silently stays off.
            try
            {
                //delete old file if exists
                if (File.Exists(filename))
                    File.Delete(filename);

                //start logging
                Debug.Listeners.Add(new TextWriterTraceListener(filename));			
                Trace.WriteLine("LOG");
                Trace.WriteLine("---");
                Trace.WriteLine("Starting log  " + DateTime.Now.ToString() + "  " + System.Environment.UserName + "  Version: " + System.Environment.Version);
            }
            catch {}
        }

        /// <summary>
        /// Finish logging. Entry 'END OF LOG' is logged in the trace
        /// </summary>
        static public void Finish()
        {
            try
            {
                Trace.WriteLine("END OF LOG");
                // Flush is needed so buffered lines reach the file before exit.
                Trace.Flush();
            }
            catch{}
        }

        static public void AddMessage(Exception ex)
        {
            try
            {
                string msg = System.Environment.NewLine + "Exception: " + ex.Message + System.Environment.NewLine + ex.StackTrace;
                //Show a messagebox
                MessageBox.Show(ex.ToString(), "Fel");
                addMessage(msg, true);
            }
            catch {}
        }

        static public void AddMessage(Exception ex, bool important)
        {
            try
            {
                string msg = System.Environment.NewLine + "Exception: " + ex.Message + System.Environment.NewLine + ex.StackTrace;
                //Show a messagebox
                MessageBox.Show(ex.ToString(), "Fel");
                addMessage(msg, important);
            }
            catch {}
        }

        /// <summary>
        /// Writes a message to the trace, including details of
        /// the caller class and method. The time from the 
        /// simulation (if existing) is logged too.
        /// </summary>
        /// <param name="o"></param>
        static public void AddMessage(object o)
        {
            try
            {
                // A null object is logged as "NULL"; the overload with the important flag instead
                // throws and logs nothing.
                addMessage(o == null ? "NULL": o.ToString(),false);
            }
            catch {}
        }

        static public void AddMessage(object o, bool important)
        {
            try
            {
                addMessage(o.ToString(),important);            
            }
            catch{}
        }

        static private void addMessage(string str, bool important)
        {
            try
            {
                //Add message if logging is on or important
                if(!Configuration.Config.EnableLogging && !important)
                    return;

                //find out caller and calling method
                StackFrame f = new StackFrame(2,true);
                StackFrame f2 = new StackFrame(3,true);

                MethodBase m1 = f.GetMethod();
                MethodBase m2 = f2.GetMethod();
                string m2text="";
                if(m2!=null)
                    m2text = m2.DeclaringType.Name + "::" + m2.Name + " [" + f2.GetFileLineNumber() + "]";

                string tPre="";
                if(simObject == null)
                    tPre += "--:-- ";
                else
                    tPre += simObject.Time.ToString("HH:mm") + " ";
                
                // The prefix is padded to 44 characters so messages line up in columns.
                Trace.Write((tPre + m1.DeclaringType.Name + "::" + f.GetMethod().Name).PadRight(44,' ')+ str + "    Anrop från: " + m2text + System.Environment.NewLine);
            
            }
            catch {}
        }

    }
}
