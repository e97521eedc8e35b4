// Stand-in for the engine's disc copy target: where a disc copy goes (disc, folder, ISO, inlay).
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.JobManager
{
    public class Target
    {
        public Target(TargetType targetType)
        {
            ID = targetType;
        }

        public TargetType ID { get; private set; }

        public override string ToString()
        {
            return ID.ToString();
        }
    }
}
