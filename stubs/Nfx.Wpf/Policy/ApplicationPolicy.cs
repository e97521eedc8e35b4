// Stand-in for the Ellemex framework's application policy: hands out the objects (licence, application) the policy holds by name.
using System.Collections.Generic;

namespace Ellemex.Framework.Policy
{
    public abstract class ApplicationPolicy
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        /// <summary>
        /// The object registered under the name, or null when the policy holds none (no licence
        /// object is ever registered here).
        /// </summary>
        public object GetUnderlyingObject(string objectName)
        {
            object rc;
            return _objects.TryGetValue(objectName, out rc) ? rc : null;
        }
    }
}
