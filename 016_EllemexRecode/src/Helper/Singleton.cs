/*
 * Gives each T one shared instance, made with its parameterless constructor on the first read of
 * Instance and returned on every later read.
 */
namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The one instance of T, made on first use.
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        private static readonly object _lock = new object();
        private static T _instance;
        private static bool _created;

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    // A flag instead of a null test, since T may be a value type.
                    if (!_created)
                    {
                        _instance = new T();
                        _created = true;
                    }
                    return _instance;
                }
            }
        }
    }
}
