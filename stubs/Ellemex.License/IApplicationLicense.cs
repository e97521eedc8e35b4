// Stand-in for the licence system's application licence: the licence object the application policy would hand out (none is ever handed out).
namespace Ellemex.License
{
    public interface IApplicationLicense : System.IDisposable
    {
        /// <summary>The licensed product's name.</summary>
        string GetProductName();
    }
}
