/*
 * Wraps a List<T>, exposed as Elements, and raises Added, Removed or Cleared after each change
 * made through its methods, passing the element and its index. Elements has no initializer here,
 * so a subclass must assign it before any call. Edits made directly on Elements raise no event.
 */
using System;
using System.Collections.Generic;

namespace Tordedex.Oase.Data {
    public delegate void ListEventHandler<T>(AbstractList<T> sender, T element, int index);

    public abstract class AbstractList<T> {
        #region Events

        public event ListEventHandler<T> Added;
        public event ListEventHandler<T> Removed;
        public event ListEventHandler<T> Changed;
        public event Action<AbstractList<T>> Cleared;

        #endregion

        public List<T> Elements { get; protected set; }

        public int Count { get { return Elements.Count; } }

        #region Methods

        public T Add(T element) {
            Elements.Add(element);
            // After the append, the new element sits at Count - 1.
            OnAdded(element, Elements.Count - 1);
            return element;
        }

        public T AddAt(int idx, T element) {
            Elements.Insert(idx, element);
            OnAdded(element, idx);
            return element;
        }

        /// <summary>
        /// An element not in the list gives IndexOf -1, and RemoveAt(-1) then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T Remove(T element) {
            var idx = Elements.IndexOf(element);
            return RemoveAt(idx);
        }

        public T RemoveAt(int idx) {
            // The element is read before removal so it can be reported and returned.
            var result = Elements[idx];
            Elements.RemoveAt(idx);
            OnRemoved(result, idx);
            return result;
        }

        /// <summary>
        /// Cleared carries no elements, and Removed is not raised for each element.
        /// </summary>
        public void Clear() {
            Elements.Clear();
            OnCleared();
        }

        private void OnCleared() {
            var handler = Cleared;
            if (handler != null) handler(this);
        }

        protected virtual void OnAdded(T element, int idx) {
            var handler = Added;
            if (handler != null) handler(this, element, idx);
        }

        protected virtual void OnRemoved(T element, int idx) {
            var handler = Removed;
            if (handler != null) handler(this, element, idx);
        }

        #endregion
    }
}
