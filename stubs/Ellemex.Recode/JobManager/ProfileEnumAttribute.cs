// Stand-in for the engine's enum profile attribute: a profile setting whose value is one of an enum's members.
namespace Ellemex.Recode.JobManager
{
    public class ProfileEnumAttribute<T> : ProfileAttribute<T>
    {
        public ProfileEnumAttribute()
        {
        }

        public ProfileEnumAttribute(T id)
            : base(id)
        {
        }
    }
}
