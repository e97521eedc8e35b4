/*
 * Holds an ordered list of value pairs and looks values up in either direction by linear search.
 * The first matching pair wins, and a value with no pair gives the default passed to the
 * constructor. Add together with IEnumerable lets callers fill it with a collection initializer.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ellemex.Recode.Encoding.PTT
{
    /// <summary>
    /// Maps the transcoder's values (TFrom) to the program's values (TTo) and back; values without
    /// an entry map to the defaults given at construction.
    /// </summary>
    public class PropertyConverter<TFrom, TTo> : IEnumerable<KeyValuePair<TFrom, TTo>>
    {
        /// <summary>
        /// This is a list rather than a dictionary, so keys and values may repeat and both lookups
        /// scan in the order the pairs were added.
        /// </summary>
        private readonly List<KeyValuePair<TFrom, TTo>> _pairs = new List<KeyValuePair<TFrom, TTo>>();
        private readonly TFrom _defaultFrom;
        private readonly TTo _defaultTo;

        public PropertyConverter(TFrom defaultFrom, TTo defaultTo)
        {
            _defaultFrom = defaultFrom;
            _defaultTo = defaultTo;
        }

        public void Add(TFrom from, TTo to)
        {
            _pairs.Add(new KeyValuePair<TFrom, TTo>(from, to));
        }

        /// <summary>
        /// This takes object so that a boxed value can be passed. Static Equals compares with the
        /// key's own Equals, so a boxed value of another type than TFrom matches no pair.
        /// </summary>
        public TTo Convert(object value)
        {
            foreach (var pair in _pairs)
            {
                if (Equals(pair.Key, value))
                {
                    return pair.Value;
                }
            }
            return _defaultTo;
        }

        /// <summary>
        /// When several pairs share a value, the key of the first pair added is returned.
        /// </summary>
        public TFrom ConvertBack(TTo value)
        {
            foreach (var pair in _pairs)
            {
                if (Equals(pair.Value, value))
                {
                    return pair.Key;
                }
            }
            return _defaultFrom;
        }

        public IEnumerator<KeyValuePair<TFrom, TTo>> GetEnumerator()
        {
            return _pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
