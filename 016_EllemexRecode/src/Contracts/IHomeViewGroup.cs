using System.Collections.Generic;
using Ellemex.Recode.Base;

namespace Ellemex.Recode.Contracts
{
    /// <summary>
    /// A group of tasks on the home screen.
    /// </summary>
    public interface IHomeViewGroup
    {
        string Title { get; }
        IList<HomeTask> Tasks { get; }
    }
}
