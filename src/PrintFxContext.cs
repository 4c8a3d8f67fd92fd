using System;
using System.Diagnostics.CodeAnalysis;
using MELRILIX.Tax.Library.Shared;
using MELRILIX.Tax.UI.Shared.Foreground;
using MELRILIX.Tax.UI.Return;
using MELRILIX.Tax.UI.Shared;

namespace MELRILIX.Print.Printing.Classes
{
    /// <summary>
    /// Context printing  class.
    /// </summary>
    public class PrintFxContext : IFxLibraryContext, IDisposable
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="taxSystem"></param>
        public PrintFxContext(ITaxSystem taxSystem)
        {
            // A print context starts active and read-only, so the framework sees a return opened
            // only for printing.
            PrintActive = true;
            ReadOnly = true;
            TaxSystem = taxSystem;
            TaxSystemInfo = taxSystem.TaxSystemInfo;
        }

        /// <summary>
        /// Gets the return.
        /// </summary>
        /// <value>The return.</value>
        public IReturnManager Return { get; private set; }
        /// <summary>
        /// Gets the tax system.
        /// </summary>
        /// <value>The tax system.</value>
        public ITaxSystem TaxSystem { get; private set; }
        /// <summary>
        /// Gets the tax system info.
        /// </summary>
        /// <value>The tax system info.</value>
        public ITaxSystemInfo TaxSystemInfo { get; private set; }
        /// <summary>
        /// Gets or sets the current control.
        /// </summary>
        /// <value>The current control.</value>
        public object CurrentControl { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [print active].
        /// </summary>
        /// <value><c>true</c> if [print active]; otherwise, <c>false</c>.</value>
        public bool PrintActive { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PrintFxContext"/> is readonly.
        /// </summary>
        /// <value><c>true</c> if [read only]; otherwise, <c>false</c>.</value>
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Type of tax form for this return
        /// </summary>
        public int FormType { get; set; }
        /// <summary>
        /// Gets the foreground manager.
        /// </summary>
        /// <value>The foreground manager.</value>
        public IForegroundManager ForegroundManager
        {
            // Each read builds a new ForegroundManager, so callers do not share state through this
            // property.
            get { return new ForegroundManager(); }
        }
        /// <summary>
        /// Gets the interview engine.
        /// </summary>
        /// <value>The interview engine.</value>
        public IInterviewEngine InterviewEngine { get; private set; }

        /// <summary>
        /// Sets the return manager.
        /// </summary>
        /// <param name="manager">The manager.</param>
        public void SetReturnManager(ReturnManager manager)
        {
            // The context takes ownership of the manager here; Dispose later clears and disposes
            // it.
            Return = manager;
        }

        #region Dispose Handling

        private bool _alreadyDisposed = false;

        /// <summary>
        /// Internal method to indicate whether method has been called already.
        /// </summary>
        /// <value><c>true</c> if this instance is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Release allocated resources.
        /// </summary>
        public void Dispose()
        {
            // Passing true lets the managed return manager be released, which the finalizer path
            // must not touch.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// <param name="reallyDispose">if set to <c>true</c> [really dispose].</param>
        /// </summary>
        protected virtual void Dispose(bool reallyDispose)
        {
            // The guard makes repeated Dispose calls harmless; the second and later calls do
            // nothing.
            if (_alreadyDisposed)
            {
                return;
            }
            _alreadyDisposed = true;

            // Only the explicit Dispose path touches Return, because another managed object may
            // already be finalized.
            if (reallyDispose)
            {
                if (Return != null)
                {
                    // Thread slot info is cleared before disposal so the manager is not left
                    // registered on the thread once gone.
                    Return.ClearThreadSlotInfo();
                    ((IDisposable)Return).Dispose();
                }
                // Clearing the reference makes later reads of Return yield null instead of a
                // disposed manager.
                Return = null;
            }
        }
        #endregion
    }
}
