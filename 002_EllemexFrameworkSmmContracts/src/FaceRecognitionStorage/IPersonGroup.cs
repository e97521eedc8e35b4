using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    /// <summary>
    /// A named group whose members PersonsInGroup lists read-only. Membership changes through
    /// single or ranged add and remove calls that take PersonId values.
    /// </summary>
    public interface IPersonGroup
    {
        PersonGroupId PersonGroupId { get; }

        string Name { get; set; }

        IEnumerable<PersonId> PersonsInGroup { get; }

        void AddPersonToGroup(PersonId personId);

        void AddPersonRangeToGroup(IEnumerable<PersonId> personIds);

        void RemovePerson(PersonId personId);

        void RemovePersonRange(IEnumerable<PersonId> personIds);
    }
}
