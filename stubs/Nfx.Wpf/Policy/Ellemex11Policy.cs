// Stand-in for the Ellemex 11 application policy: a policy for one application id, holding no licence.
using Ellemex.License;

namespace Ellemex.Framework.Policy
{
    public class Ellemex11Policy : ApplicationPolicy
    {
        public Ellemex11Policy(EllemexApplicationId applicationId)
        {
            ApplicationId = applicationId;
        }

        public EllemexApplicationId ApplicationId { get; private set; }
    }
}
