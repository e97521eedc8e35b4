using System;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// A volume of the local file system, identified by its root path.
    /// </summary>
    [Serializable]
    public class VolumeDescriptor : IVolumeDescriptor
    {
        private readonly string root;

        public VolumeDescriptor(string root)
        {
            if (root == null)
            {
                throw new ArgumentNullException("root");
            }

            this.root = root;
        }

        public string VolumeLabel
        {
            get { return root; }
        }

        public string Serialize()
        {
            return root;
        }

        public MatchingScore CompareTo(IVolumeDescriptor other)
        {
            if (other == null)
            {
                return MatchingScore.Undefined;
            }

            return String.Equals(root, other.Serialize(), StringComparison.OrdinalIgnoreCase) ? MatchingScore.Full : MatchingScore.SureMismatch;
        }

        /// <summary>
        /// Knows the property "Root" only; null for any other name.
        /// </summary>
        public string GetPropertyValue(string name)
        {
            return name == "Root" ? root : null;
        }
    }
}
