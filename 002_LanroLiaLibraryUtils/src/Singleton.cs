/*
 * Gives each class T a single instance, created lazily and shared across the process, through
 * Instance. The instance is built on first access, even when several threads access it at once.
 */
using System;
using System.Threading;

namespace LanroLia.Utils
{
    public abstract class Singleton<T> where T : class
    {
        protected Singleton()
        {
        }

        static T CreateInstanceOfT()
        {
            // nonPublic lets T keep a private or protected parameterless constructor; if T has
            // none, creation throws.
            return Activator.CreateInstance(typeof(T), nonPublic: true) as T;
        }

        /// <summary>
        /// ExecutionAndPublication runs the factory once. An exception it throws is cached and
        /// rethrown on later accesses.
        /// </summary>
        private static readonly Lazy<T> LazyInstance = new Lazy<T>(CreateInstanceOfT, LazyThreadSafetyMode.ExecutionAndPublication);

        public static T Instance
        {
            get
            {
                return LazyInstance.Value;
            }
        }

        protected void OnInitialize()
        {

        }
    }
}
