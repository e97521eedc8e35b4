/*
 * Presents a generic collection's elements as a flat array, so a debugger can show them directly.
 */
namespace Calrilin.Collections.Generic {

using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CollectionDebugView<T> {
	
	ICollection<T> _collection;

	public CollectionDebugView(ICollection<T> collection) {
		if(collection == null) {
			throw new ArgumentNullException(nameof(collection));
		}
		
		_collection = collection;
	}

	/// <summary>
	/// RootHidden lists the array's elements in place of an Items node, and each read copies the
	/// current contents.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
	public T[] Items {
		get {
			var items = new T[_collection.Count];
			_collection.CopyTo(items, 0);
			return items;
		}
	}
}
}
