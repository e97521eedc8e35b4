/*
 * Declares disposable storage for face recognition data in three sections: person groups, faces
 * and persons. Each section has calls to create, delete, list all ids, get one object and get or
 * delete a range. Only groups also have ranged creation. Entities refer to each other by id, so a
 * person is created from a FaceId obtained earlier from CreateFace or GetAllFaces. DataChanged
 * notifies subscribers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Framework.SmmContracts.PlaybackView;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    public interface IFaceRecognitionDataStorage : IDisposable
    {
        /// <summary>
        /// The storage keeps a reference to each subscribed handler until that handler is removed,
        /// so subscribers should unsubscribe when they are done.
        /// </summary>
        event EventHandler<DataChangedEventArgs> DataChanged;


        // person group
        // -------------------------------------------------------
        PersonGroupId CreateGroup(string name);

        IEnumerable<PersonGroupId> CreateGroupRange(IEnumerable<string> names);

        void DeleteGroup(PersonGroupId groupId);

        void DeleteGroupRange(IEnumerable<PersonGroupId> groupIds);

        /// <summary>
        /// CA1024 would suggest a property here. The suppression keeps listing all group ids as a
        /// method call.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate",
            Justification = "This is a method not a property")]
        IEnumerable<PersonGroupId> GetAllPersonGroups();

        IPersonGroup GetPersonGroup(PersonGroupId groupId);

        IEnumerable<IPersonGroup> GetPersonGroupRange(IEnumerable<PersonGroupId> groupIds);


        // face
        // ----------------------------------------------------------
        FaceId CreateFace(MediaObjectId sourceFile, Rectangle faceRegionOnImage);

        void DeleteFace(FaceId faceId);

        void DeleteFaceRange(IEnumerable<FaceId> faceIds);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate",
            Justification = "This is a method not a property")]
        IEnumerable<FaceId> GetAllFaces();

        IFace GetFace(FaceId faceId);

        IEnumerable<IFace> GetFaceRange(IEnumerable<FaceId> faceIds);


        // person
        // -------------------------------------------------------
        PersonId CreatePerson(string name, FaceId keyFaceId);

        void DeletePerson(PersonId personId);

        void DeletePersonRange(IEnumerable<PersonId> personIds);

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate",
            Justification = "This is a method not a property")]
        IEnumerable<PersonId> GetAllPersons();

        IPerson GetPerson(PersonId personId);

        IEnumerable<IPerson> GetPersonRange(IEnumerable<PersonId> personIds);
    }
}
