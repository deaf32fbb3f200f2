using System;

namespace LanroLia.Core.WindowsService
{
    /// <summary>
    /// Windows service configuration capabilities 
    /// </summary>
    public interface IWinServiceConfiguration
    {
        /// <summary>
        /// The onInit will invoked after the service was initiated.
        /// 
        /// Note: Do not put here any business logic. 
        /// This call back is only for some host change overs. 
        /// </summary>
        /// <param name="onInit"></param>
        void OnInitialize(Action<string[]> onInit);

        /// <summary>
        /// The onError will be invoked if the service has crashed
        /// </summary>
        /// <param name="onError"></param>
        void OnError(Action<Exception> onError);

        /// <summary>
        /// The onStart will be invoked after the service was started
        /// 
        /// Note: Do not put here any business logic. 
        /// This call back is only for some host change overs. 
        /// put n the overridden Run instead.
        /// </summary>
        /// <param name="onStart"></param>
        void OnStart(Action<string[]> onStart);

        /// <summary>
        /// The onStop will be invoked after the service was stopped.
        /// 
        /// Note: Do not put here any business logic. 
        /// This call back is only for some host change overs. 
        /// </summary>
        /// <param name="onStop"></param>
        void OnStop(Action onStop);
    }
}
