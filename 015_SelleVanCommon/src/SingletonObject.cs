using System;

namespace SelleVan.Common
{
    /// <summary>
    /// One instance of T for the whole process, created on first use through T's private
    /// parameterless constructor.
    /// </summary>
    public class SingletonObject<T> where T : class
    {
        private static readonly object _lock = new object();
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = (T)Activator.CreateInstance(typeof(T), true);
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
