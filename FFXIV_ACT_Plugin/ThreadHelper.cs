/*
 * Runs one SubsystemBase on a background thread and stops it again. Initialize starts the thread,
 * and Uninitialize sets the subsystem's Abort flag, waits for the thread to exit and then forces
 * Thread.Abort if it has not. Both methods hold the same lock, which callers can also take through
 * Lock.
 */
using System;
using System.Threading;

namespace FFXIV_ACT_Plugin
{
    public class ThreadHelper {
        private Thread _Thread;

        //These lock access to _Thread and _Subsystem.
        private object _ThreadLock = new object();

        private SubsystemBase _Subsystem;

        public void Initialize(SubsystemBase subsystem, object parameter)
        {
            lock (_ThreadLock) {
                // A second call throws until Uninitialize clears _Subsystem; a null subsystem is not
                // rejected here.
                if (_Subsystem != null) {
                    throw new ApplicationException("Already Initialized.");
                }
                _Subsystem = subsystem;
                // A null parameter selects the parameterless Run; any other value goes to
                // ParameterizedRun.
                if (parameter == null) {
                    _Thread = new Thread(new ThreadStart(_Subsystem.Run));
                    _Thread.IsBackground = true;
                    _Thread.Start();
                } else {
                    _Thread = new Thread(new ParameterizedThreadStart(_Subsystem.ParameterizedRun));
                    _Thread.IsBackground = true;
                    _Thread.Start(parameter);
                }
            }
        }

        public void Uninitialize()
        {
            lock (_ThreadLock) {
                if (_Thread != null) {
                    _Subsystem.Abort = true;
                    int count = 0;
                    while (_Thread.IsAlive) {
                        count++;
                        Thread.Sleep(25);
                        // Each poll sleeps 25 ms, so the forced abort comes after about 25 × 25 =
                        // 625 ms.
                        if (count == 25) {
                            // Failed to end thread gracefully, use _Thread.Abort
                            _Thread.Abort();
                            break;
                        }
                    }
                    _Thread = null;
                    // The flag is cleared so it is not left set if the same object is passed to
                    // Initialize again.
                    _Subsystem.Abort = false;
                    _Subsystem = null;
                }
            }
        }

        /// <summary>
        /// Holding this lock blocks Initialize and Uninitialize until it is released.
        /// </summary>
        public object Lock { get { return _ThreadLock; } }
    }
}
