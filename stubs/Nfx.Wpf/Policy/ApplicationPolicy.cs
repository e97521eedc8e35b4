// Stand-in for the Ellemex framework's application policy: asked by name for the objects it holds (licence, application), it holds none.
namespace Ellemex.Framework.Policy
{
    public abstract class ApplicationPolicy
    {
        /// <summary>
        /// The object registered under the name: null, as no licence object is ever registered here.
        /// </summary>
        public object GetUnderlyingObject(string objectName)
        {
            return null;
        }
    }
}
