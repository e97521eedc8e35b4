// Stand-in for the licence system's application object: the application object the policy would hand out (none is ever handed out).
namespace Ellemex.License
{
    public interface IEllemexApplication
    {
    }
}
