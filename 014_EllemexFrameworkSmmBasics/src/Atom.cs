using System;

namespace Ellemex.Framework.SmmBasics
{
	/// <summary>
	/// Represents the atoms word type used in the workspace.
	/// </summary>
	public class Atom: IEquatable<Atom>
	{
		#region Create and Init implementation

		/// <summary>
		/// Creates a new atom from a zero based(=NMC atom based) index.
		/// </summary>
		/// <param name="zeroBased">The new atom as zero based index.</param>
		/// <returns>The new atom.</returns>
		public static Atom CreateFromZeroBased(int zeroBased)
		{
			// ZeroBased is stored as AtomBased plus 49152, so ZeroBased 0 gives AtomBased 49152
			// and ZeroBased 5 gives 49157.
			return new Atom{ZeroBased = zeroBased};
		}

		/// <summary>
		/// Creates a new atom from an existing atom name string.
		/// </summary>
		/// <param name="atomName">The name of a valid atom.</param>
		/// <returns>The atom with the atom with the given <paramref name="atomName"/>.</returns>
		public static Atom CreateFromAtomName(string atomName)
		{
			return new Atom(atomName);
		}

		/// <summary>
		/// Creates a new atom from an atom based index.
		/// </summary>
		/// <param name="atomBased">The new atom as atom based (internal) index.</param>
		/// <returns>The new atom.</returns>
		public static Atom CreateFromAtomBased(int atomBased)
		{
			return new Atom{AtomBased = atomBased};
		}

		/// <summary>
		/// Created on first read of Undefined and then reused; Equals on any atom with index -1
		/// matches it, even another instance.
		/// </summary>
		private static Atom undefined;
		/// <summary>
		/// Returns the undefined atom which is not a valid atom and 
		/// thus can be used to mark uninitilized or not available atoms.
		/// </summary>
		/// <remarks>
		/// Do not use equality operators to compare atoms with this atom. Instead use <see cref="Atom.Equals"/>.
		/// If the atom is still uninitialized, its internal index == -1.
		/// </remarks>
		public static Atom Undefined
		{
			get
			{
				if (undefined == null)
				{
					// Index -1 makes ZeroBased read as -49153.
					undefined = new Atom { atom = -1 };
				}
				return undefined;
			}
		}

		/// <summary>
		/// Creates an atom from an existing atom name string.
		/// </summary>
		/// <param name="atomName">The name of a valid atom.</param>
		internal Atom(string atomName)
		{
			atom = Atoms.Instance.GetAtom(atomName);
		}

		/// <summary>
		/// Creates an atom with an undefined value. It can be tested with 
		/// <see cref="Atom.Undefined"/>.
		/// </summary>
		internal Atom()
		{
			atom = -1;
		}

		#endregion

		#region Atom implementation

		/// <summary>
		/// The atom name. The returned name refers to the atom name, Selex is aware of.
		/// </summary>
		public string Name
		{
			get { return Atoms.GetName(atom); }
		}



		private int atom;
		/// <summary>
		/// Atom as index where the index is based on the allocation index of the 
		/// atom within the atom table (table containing all atom strings).
		/// </summary>
		/// <remarks>
		/// Undefined atoms can be tested with <see cref="Atom.Undefined"/>.
		/// </remarks>
		public int AtomBased
		{
			get { return atom; }
			private set { atom = value; }
		}

		/// <summary>
		/// Atom as zero based index. This index concept is used in the encoding definiton.
		/// For more details, have a look at the TEK Render Interface Specification Rev 5.2.
		/// </summary>
		/// <remarks>
		/// Undefined atoms can be tested with <see cref="Atom.Undefined"/>.
		/// </remarks>
		public int ZeroBased
		{
			// The offset is fixed, so both views always describe the same stored index.
			get { return atom - Atoms.FirstAtom; }
			private set { atom = value + Atoms.FirstAtom; }
		}

		#endregion


		#region IEquatable

		/// <summary>
		/// Indicates whether the current atom is equal to another atom.
		/// </summary>
		/// <param name="other">An atom to compare with this atom.</param>
		/// <returns>true if the current atom is equal to the other atom; otherwise, false.</returns>
		public bool Equals(Atom other)
		{
			// Atom does not overload ==, so this is a reference check for null.
			if (other == null)
			{
				return false;
			}
			// Atoms are equal by index alone, independent of instance identity.
			return other.atom == this.atom;
		}

		/// <summary>
		/// Tries to cast the param object to an atom and calls <see cref="Atom.Equals(Atom other)"/> afterwards.
		/// </summary>
		/// <param name="obj">An object to compare with this atom.</param>
		/// <returns> 
		/// false, if the param obj can not be cast to an atom.
		/// otherwise, true, if the current atom is equal to the other atom or false, if not.
		/// </returns>
		public override bool Equals(object obj)
		{
			// A non-Atom object becomes null here and so compares unequal.
			return this.Equals(obj as Atom);
		}

		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="Object.GetHashCode"/> is suitable for use with hashing algorithm and data structures like a hash table.
		/// </summary>
		/// <returns>A hash code for the current Obje</returns>
		public override int GetHashCode()
		{
			// The index is the hash, so atoms equal by Equals always share a hash code.
			return this.atom;
		}

		#endregion
	}
}
