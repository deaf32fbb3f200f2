/*
 * Holds the four lifecycle callbacks a caller registers, each setter overwriting the matching
 * internal field.
 */
using System;

namespace LanroLia.Core.WindowsService
{
    class WinServiceConfiguration : IWinServiceConfiguration
    {
        public void OnError(Action<Exception> onError)
        {
            this.onErrorAction = onError;
        }

        public void OnInitialize(Action<string[]> onInit)
        {
            this.onInitAction = onInit;
        }

        public void OnStart(Action<string[]> onStart)
        {
            this.onStartAction = onStart;
        }

        public void OnStop(Action onStop)
        {
            this.onStopAction = onStop;
        }

        /// <summary>
        /// Fields stay null until set; the runner invokes each with a null-conditional call, so an
        /// unset callback is skipped.
        /// </summary>
        internal Action<Exception> onErrorAction = null;
        internal Action<string[]> onStartAction = null;
        internal Action<string[]> onInitAction = null;
        internal Action onStopAction = null;
    }
}
