using System;
using System.Collections.Generic;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// The process-wide atom table: each name gets one atom, counted from 0xC000 (the first
    /// atom based index) up to 0xFFFF.
    /// </summary>
    public sealed class Atoms
    {
        /// <summary>
        /// The atom based index of the first atom; <see cref="Atom.ZeroBased"/> counts from here.
        /// </summary>
        public const int FirstAtom = 0xC000;

        /// <summary>
        /// The highest atom based index.
        /// </summary>
        public const int LastAtom = 0xFFFF;

        private static readonly Atoms instance = new Atoms();
        private static readonly object syncRoot = new object();

        private readonly Dictionary<string, int> atomsByName = new Dictionary<string, int>(StringComparer.Ordinal);
        private readonly List<string> names = new List<string>();

        private Atoms()
        {
        }

        /// <summary>
        /// Gets the atom table of this process.
        /// </summary>
        public static Atoms Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the atom of the name, adding the name to the table when it is new.
        /// </summary>
        public int GetAtom(string atomName)
        {
            if (String.IsNullOrEmpty(atomName))
            {
                throw new ArgumentException("The atom name is empty.", "atomName");
            }

            lock (syncRoot)
            {
                int atom;
                if (!atomsByName.TryGetValue(atomName, out atom))
                {
                    if (FirstAtom + names.Count > LastAtom)
                    {
                        throw new SmmException("The atom table is full.");
                    }

                    atom = FirstAtom + names.Count;
                    names.Add(atomName);
                    atomsByName.Add(atomName, atom);
                }

                return atom;
            }
        }

        /// <summary>
        /// Returns the name of an atom, or null for an index that is no atom of the table.
        /// </summary>
        public static string GetName(int atom)
        {
            lock (syncRoot)
            {
                int index = atom - FirstAtom;
                if (index < 0 || index >= instance.names.Count)
                {
                    return null;
                }

                return instance.names[index];
            }
        }
    }
}
