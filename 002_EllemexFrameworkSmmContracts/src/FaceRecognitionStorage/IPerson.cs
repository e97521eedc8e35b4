using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    /// <summary>
    /// A named person with one key face. Its face and group lists are read-only as exposed. Faces
    /// change through the single and ranged Add and Remove calls, and group membership changes
    /// through IPersonGroup.
    /// </summary>
    public interface IPerson
    {
        PersonId PersonId { get; }

        string Name { get; set; }

        FaceId KeyFace { get; set; }

        IEnumerable<PersonGroupId> Groups { get; }

        IEnumerable<FaceId> Faces { get; }

        void AddFace(FaceId faceId);

        void AddFaceRange(IEnumerable<FaceId> faceIds);

        void RemoveFace(FaceId faceId);

        void RemoveFaceRange(IEnumerable<FaceId> faceIds);
    }
}
