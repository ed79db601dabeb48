/*
 * Serialises request handling. Dispatch decodes an incoming HTTP request and rejects it when its
 * parameters fail, listening is off or the busy flag is already claimed; otherwise it hands the
 * request to a new STA thread. The busy flag is a static guarded by a named mutex, which is
 * created by whichever accessor first finds it null. StartProcessing claims the flag, and
 * StopProcessing releases it and resumes the stopwatch.
 */
using System.Diagnostics;
using System.Net;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace FENROREX.Fiskalizator.Common.Service
{
    public class RequestsDispatcher
    {

        public static bool Listening = true;
        public static bool Synchronous = true; 

        protected static bool busy;
        protected static MutexSecurity mSec;
        protected static MutexAccessRule rule;

        /// <summary>
        /// Every read or write of busy goes through this mutex.
        /// </summary>
        protected static Mutex busyMutex;

        private static bool Busy
        {
            get
            {
                if ( busyMutex == null ) CreateMutex();

                busyMutex.WaitOne();
                bool result = busy;
                busyMutex.ReleaseMutex();
                return result;
            }
            set
            {
                if ( busyMutex == null ) CreateMutex();

                busyMutex.WaitOne();
                busy = value;
                busyMutex.ReleaseMutex();
            }
        }

        public static bool StartProcessing()
        {
            // Incremented on every call, including calls that are then refused as busy.
            CurrentId++;
            // Check and set are made under one hold of the mutex, so only one caller can claim the
            // flag.
            if ( busyMutex == null ) CreateMutex();
            busyMutex.WaitOne();
            try
            {
                if ( busy )
                {
                    return false;
                }

                busy = true;
                return true;
            }
            finally
            {
                busyMutex.ReleaseMutex();
            }
        }

        public static void StopProcessing(int reason)
        {
            Busy = false;
            // Stopwatch.Start resumes from the elapsed total already recorded, because nothing
            // here resets it.
            timer.Start();
        }

        public static void CreateMutex()
        {
            bool createdNew;

            MutexSecurity mutexSecurity = new MutexSecurity();
            mutexSecurity = new MutexSecurity();
            // The world SID with full control lets processes running under any account open the
            // same named mutex.
            MutexAccessRule accessRule = new MutexAccessRule(
                new SecurityIdentifier(
                    WellKnownSidType.WorldSid, null ),
                MutexRights.FullControl, AccessControlType.Allow );

            mutexSecurity.AddAccessRule( accessRule );

            // If a mutex with this name already exists it is opened and createdNew is false;
            // passing false for initiallyOwned means the caller does not hold it afterwards.
            busyMutex = new Mutex( false, "QueueBusyMutex", out createdNew, mutexSecurity );
        }

        public static Thread RequestProcessor;

        public static Stopwatch timer = new Stopwatch();

        public static int CurrentId;

        public static void Dispatch(HttpListenerContext ctx)
        {
            EventLogger.Log.Debug( "Request came" );
            EventLogger.Log.WriteInformation( "Request came" );
            HttpWorker worker = new HttpWorker( ctx, true );

            EventLogger.Log.Debug( "Decoding request parameters..." );
            ErrorCode result = worker.GetParameters();

            // The checks run in this order, so the busy flag is claimed only after decoding
            // succeeds and listening is on; earlier rejections never touch it.
            if ( !result.Success )
            {
                worker.ReturnToBrowser( result );
                EventLogger.Log.Debug( "Request Rejected" );

                EventLogger.Log.WriteError(
                    "Request rejected: " + result.ErrorMessage + "(" + result.Code.ToString() + ")",
                    EventLogger.Log.PanelEventCodes.Default );
            }
            else if ( !Listening )
            {
                worker.ReturnToBrowser( new ErrorCode( 106,
                    "Fiskalizator nie może zrealizować żądania, ponieważ nie jest w trybie nasłuchu", "" ) );
            }
            else if ( !StartProcessing() )
            {
                worker.ReturnToBrowser( new ErrorCode( 117,
                    "Fiskalizator nie może zrealizowac żądania, ponieważ jest w tej chwili zajęty", "" ) );
            }
            else
            {
                {
                    try
                    {
                        // The request runs on its own thread, so Dispatch returns without waiting
                        // for processing to finish.
                        RequestProcessor = new Thread( worker.ProcessRequest );
                        RequestProcessor.SetApartmentState( ApartmentState.STA );
                        RequestProcessor.Start();
                    }
                    catch
                    {
                        // Starting the thread failed, so the flag claimed above is released here;
                        // otherwise every later request would be refused with code 117.
                        StopProcessing( 1 );
                    }
                }
            }
        }
    }
}
