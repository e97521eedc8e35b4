// Stand-in for the asset manager's MetadataManager: the tags, faces and places kept for the media assets.
// No metadata reader or recogniser is here: the manager answers what was recorded into it (by file and tag kind), else null.

using System;
using System.Collections;
using System.Collections.Generic;

namespace SelleVan.AssetsManager
{
    public class MetadataManager
    {
        private readonly Dictionary<string, List<string>> _tags = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<Face>> _faces = new Dictionary<string, List<Face>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _places = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetTags(string fullName, string kind, IEnumerable<string> tags)
        {
            _tags[Key(fullName, kind)] = new List<string>(tags);
        }

        public void SetFaces(string fullName, IEnumerable<string> names)
        {
            List<Face> faces = new List<Face>();
            foreach (string name in names)
            {
                faces.Add(new Face(name));
            }
            _faces[fullName ?? string.Empty] = faces;
        }

        public void SetPlace(string fullName, string place)
        {
            _places[fullName ?? string.Empty] = place;
        }

        public ITag GetTag(string fullName, string kind)
        {
            List<string> tags;
            return _tags.TryGetValue(Key(fullName, kind), out tags) ? new Tag(tags) : null;
        }

        public IFaces GetFaces(string fullName)
        {
            List<Face> faces;
            return _faces.TryGetValue(fullName ?? string.Empty, out faces) ? new Faces(faces) : null;
        }

        public IPlace GetPlace(string fullName)
        {
            string place;
            return _places.TryGetValue(fullName ?? string.Empty, out place) ? new Place(place) : null;
        }

        private static string Key(string fullName, string kind)
        {
            return (kind ?? string.Empty) + "|" + (fullName ?? string.Empty);
        }

        private sealed class Tag : ITag
        {
            private readonly List<string> _items;

            public Tag(List<string> items)
            {
                _items = items;
            }

            public IEnumerator GetTags()
            {
                return _items.GetEnumerator();
            }
        }

        private sealed class Faces : IFaces
        {
            private readonly List<Face> _items;

            public Faces(List<Face> items)
            {
                _items = items;
            }

            public IEnumerator GetFaces()
            {
                return _items.GetEnumerator();
            }
        }

        private sealed class Place : IPlace
        {
            public Place(string name)
            {
                OriginalName = name;
            }

            public string OriginalName { get; private set; }
        }
    }
}
