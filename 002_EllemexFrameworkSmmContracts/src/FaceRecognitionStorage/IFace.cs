using System.Diagnostics.CodeAnalysis;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    /// <summary>
    /// A detected face whose id and associated person are read-only, while its source file and
    /// image region can be changed.
    /// </summary>
    public interface IFace
    {
        FaceId FaceId { get; }

        MediaObjectId SourceFile { get; set; }

        Rectangle FaceRegionOnImage { get; set; }

        PersonId AssociatedPerson { get; }
    }
}
