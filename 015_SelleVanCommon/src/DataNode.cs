using System;
using System.Windows;
using System.Xml.Serialization;
using SelleVan.Common;

namespace SelleVan.Common
{
    /// <summary>
    /// Tree hierarchy node with reference to parent node.
    /// </summary>
    public class DataNode : DataModel
    {
        /// <summary>
        /// Parent node this node belongs to, held as a WeakReference.
        /// </summary>
        protected WeakReference _parent;
        /// <summary>
        /// Returns null once the parent has been collected or was never set; assigning null also
        /// reads back as null.
        /// </summary>
        public virtual DataNode Parent
        {
            get
            {
                if (_parent == null || !_parent.IsAlive)
                {
                    return null;
                }
                return (_parent.Target as DataNode);
            }
            set
            {
                _parent = new WeakReference(value);
            }
        }

        /// <summary>
        /// Returns the first parent of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T FindParent<T>()
            where T : DataModel
        {
            // Walks up from the parent and never tests this node itself; returns null when no
            // ancestor is of type T.
            if (Parent == null)
                return default(T);

            if (Parent is T)
                return Parent as T;

            return Parent.FindParent<T>();
        }
    }
}
