// Stand-in for C5's IntervalHeap<T>, IPriorityQueue<T> and IPriorityQueueHandle<T>: a double-ended priority queue kept as a sorted list.
using System;
using System.Collections;
using System.Collections.Generic;

namespace C5
{
    public interface IPriorityQueueHandle<T> { }

    public interface IPriorityQueue<T> : IEnumerable<T>
    {
        int Count { get; }

        bool Add(T item);
        T FindMax();
        T DeleteMax();
    }

    public class NoSuchItemException : Exception
    {
        public NoSuchItemException() : base("The collection is empty") { }
    }

    public class InvalidPriorityQueueHandleException : Exception
    {
        public InvalidPriorityQueueHandleException(string message) : base(message) { }
    }

    public class IntervalHeap<T> : IPriorityQueue<T>
    {
        private sealed class Handle : IPriorityQueueHandle<T>
        {
            public IntervalHeap<T> owner;
            public T item;
        }

        private readonly List<Handle> entries;
        private readonly IComparer<T> comparer;

        public IntervalHeap() : this(16, Comparer<T>.Default) { }
        public IntervalHeap(int capacity, IComparer<T> comparer)
        {
            if (comparer == null) throw new ArgumentNullException("comparer");
            entries = new List<Handle>(Math.Max(capacity, 1));
            this.comparer = comparer;
        }

        public int Count { get { return entries.Count; } }
        public bool IsEmpty { get { return entries.Count == 0; } }

        public bool Add(T item)
        {
            Insert(new Handle { owner = this, item = item });
            return true;
        }

        public bool Add(ref IPriorityQueueHandle<T> handle, T item)
        {
            Handle h = handle as Handle;
            if (h == null)
            {
                h = new Handle();
                handle = h;
            }
            else if (h.owner != null)
            {
                throw new InvalidPriorityQueueHandleException("Handle is already in use");
            }
            h.owner = this;
            h.item = item;
            Insert(h);
            return true;
        }

        public T FindMin() { return First().item; }
        public T FindMax() { return Last().item; }

        public T DeleteMin() { IPriorityQueueHandle<T> h; return DeleteMin(out h); }
        public T DeleteMin(out IPriorityQueueHandle<T> handle)
        {
            Handle h = First();
            RemoveAt(0);
            handle = h;
            return h.item;
        }

        public T DeleteMax() { IPriorityQueueHandle<T> h; return DeleteMax(out h); }
        public T DeleteMax(out IPriorityQueueHandle<T> handle)
        {
            Handle h = Last();
            RemoveAt(entries.Count - 1);
            handle = h;
            return h.item;
        }

        public bool Find(IPriorityQueueHandle<T> handle, out T item)
        {
            Handle h = handle as Handle;
            if (h == null || h.owner != this)
            {
                item = default(T);
                return false;
            }
            item = h.item;
            return true;
        }

        public T Delete(IPriorityQueueHandle<T> handle)
        {
            Handle h = Check(handle);
            RemoveAt(IndexOf(h));
            return h.item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates a snapshot copy in ascending order, so changing the queue while
            // enumerating does not throw. C5's own collections throw CollectionModifiedException
            // in that case.
            foreach (Handle h in entries.ToArray())
                yield return h.item;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private void Insert(Handle h)
        {
            int lo = 0, hi = entries.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                // Equal items go after those already present. Among ties, FindMin and DeleteMin
                // therefore give the earliest added, and FindMax and DeleteMax the latest. C5's
                // interval heap promises no order among ties.
                if (comparer.Compare(entries[mid].item, h.item) <= 0) lo = mid + 1;
                else hi = mid;
            }
            entries.Insert(lo, h);
        }

        private void RemoveAt(int index)
        {
            entries[index].owner = null;
            entries.RemoveAt(index);
        }

        private int IndexOf(Handle h)
        {
            for (int i = 0; i < entries.Count; i++)
                if (ReferenceEquals(entries[i], h)) return i;
            throw new InvalidPriorityQueueHandleException("Handle not in this queue");
        }

        private Handle Check(IPriorityQueueHandle<T> handle)
        {
            Handle h = handle as Handle;
            if (h == null || h.owner != this)
                throw new InvalidPriorityQueueHandleException("Invalid handle");
            return h;
        }

        private Handle First()
        {
            if (entries.Count == 0) throw new NoSuchItemException();
            return entries[0];
        }

        private Handle Last()
        {
            if (entries.Count == 0) throw new NoSuchItemException();
            return entries[entries.Count - 1];
        }
    }
}
