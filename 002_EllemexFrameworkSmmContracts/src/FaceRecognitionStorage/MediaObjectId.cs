/*
 * Defines face-recognition IDs as media object IDs whose folder number encodes the kind: FaceId,
 * PersonId and PersonGroupId pass their kind to the shared FaceRecognitionId constructor, and the
 * Is methods compare the folder with that kind.
 */
using System;
using System.Linq;

namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    public class FaceRecognitionId : MediaObjectId
    {
        internal FaceRecognitionId(MediaObjectIdType idType, String name)
        {
            // A name containing a colon is parsed as a whole serialized ID, so its folder comes
            // from the text and idType is ignored; PersonId("5:x") gets folder 5, and IsPerson is
            // true only if 5 is the Person value.
            if (name.Contains(@":"))
            {
                // might be a FaceRecognitionId in the form of folder:name
                SetId(name);
            }
            else
            {
                FolderId = (int)idType;
                BaseName = name;
            }
        }

        public Boolean IsPerson()
        {
            return FolderId == (int)MediaObjectIdType.Person;
        }

        public Boolean IsFace()
        {
            return FolderId == (int)MediaObjectIdType.Face;
        }

        public Boolean IsPersonGroup()
        {
            return FolderId == (int)MediaObjectIdType.Group;
        }
    }

    public class FaceId : FaceRecognitionId
    {
        public FaceId()
            : base(MediaObjectIdType.Face, "")
        {
        }

        public FaceId(String name)
            : base(MediaObjectIdType.Face, name)
        {
        }
    }

    public class PersonId : FaceRecognitionId
    {
        public PersonId()
            : base(MediaObjectIdType.Person, "")
        {
        }

        public PersonId(String name)
            : base(MediaObjectIdType.Person, name)
        {
        }
    }

    public class PersonGroupId : FaceRecognitionId
    {
        public PersonGroupId()
            : base(MediaObjectIdType.Group, "")
        {
        }

        public PersonGroupId(String name)
            : base(MediaObjectIdType.Group, name)
        {
        }
    }
}
