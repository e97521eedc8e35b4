// Stand-in for the Ellemex 11 application policy: the policy the programs start with, holding no licence.
using Ellemex.License;

namespace Ellemex.Framework.Policy
{
    public class Ellemex11Policy : ApplicationPolicy
    {
        public Ellemex11Policy(EllemexApplicationId applicationId)
        {
        }
    }
}
