// Stand-in for the Godot 3 engine's C# API: Godot.Collections.Array.
using System.Collections;
using System.Collections.Generic;

namespace Godot.Collections
{
    public class Array : IEnumerable<object>
    {
        private readonly List<object> _items = new List<object>();

        public void Add(object item)
        {
            _items.Add(item);
        }

        public object this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public int Count => _items.Count;

        public IEnumerator<object> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
