using System.Collections;
using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// A set that keeps its items in the order they were first added. Adding an item that is
    /// already present changes nothing.
    /// </summary>
    public class LinkedHashSet<T> : ICollection<T>
    {
        private readonly Dictionary<T, LinkedListNode<T>> _index = new Dictionary<T, LinkedListNode<T>>();
        private readonly LinkedList<T> _items = new LinkedList<T>();
        // Dictionary keys cannot be null, so a null item is tracked here.
        private LinkedListNode<T> _nullNode;

        public int Count
        {
            get { return _items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        /// <summary>
        /// Adds the item at the end unless it is already present; true if it was added.
        /// </summary>
        public bool Add(T item)
        {
            if (item == null)
            {
                if (_nullNode != null)
                    return false;
                _nullNode = _items.AddLast(item);
                return true;
            }

            if (_index.ContainsKey(item))
                return false;
            _index[item] = _items.AddLast(item);
            return true;
        }

        public bool Remove(T item)
        {
            if (item == null)
            {
                if (_nullNode == null)
                    return false;
                _items.Remove(_nullNode);
                _nullNode = null;
                return true;
            }

            LinkedListNode<T> node;
            if (!_index.TryGetValue(item, out node))
                return false;
            _index.Remove(item);
            _items.Remove(node);
            return true;
        }

        public bool Contains(T item)
        {
            return (item == null) ? (_nullNode != null) : _index.ContainsKey(item);
        }

        public void Clear()
        {
            _index.Clear();
            _items.Clear();
            _nullNode = null;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
