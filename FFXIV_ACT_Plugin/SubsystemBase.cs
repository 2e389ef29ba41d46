using System;

namespace FFXIV_ACT_Plugin
{
    /// <summary>
    /// Shared lifecycle for subsystems. Initialize clears Abort, so an aborted subsystem can be
    /// started again.
    /// </summary>
    public abstract class SubsystemBase
    {
        private bool _Abort;
        private bool _Initialized;
        protected PluginMain _plugin;

        internal virtual void Initialize(PluginMain plugin, object config)
        {
            _plugin = plugin;
            _Initialized = true;
            _Abort = false;
        }

        internal virtual void Uninitialize()
        {
            _Initialized = false;
            _plugin = null;
        }

        public bool Abort
        {
            get { return _Abort; }
            set { _Abort = value; }
        }

        public bool Initialized
        {
            get { return _Initialized; }
            set { _Initialized = value; }
        }

        /// <summary>
        /// Run and ParameterizedRun throw unless a subclass overrides the entry point it uses.
        /// </summary>
        internal virtual void Run()
        {
            throw new System.ApplicationException("Not Implemented.");
        }

        internal virtual void ParameterizedRun(object parameter)
        {
            throw new System.ApplicationException("Not Implemented.");
        }

    }
}
