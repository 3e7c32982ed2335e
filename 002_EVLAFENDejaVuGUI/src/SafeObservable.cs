using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace EVLAFEN.DejaVu.GUI
{
	/// <summary>
	/// A list that worker threads may change while a control shows it. Every read and change runs
	/// on the dispatcher of the thread that created the list (the window's), one at a time, and
	/// CollectionChanged is raised there; callers on other threads wait until it is done.
	/// </summary>
	public class SafeObservable<T> : IList<T>, INotifyCollectionChanged
	{
		private readonly List<T> _items = new List<T>();
		private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public T this[int index]
		{
			get { return _dispatcher.Invoke(() => _items[index]); }
			set
			{
				_dispatcher.Invoke(() =>
				{
					T old = _items[index];
					_items[index] = value;
					Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
				});
			}
		}

		public int Count { get { return _dispatcher.Invoke(() => _items.Count); } }

		public bool IsReadOnly { get { return false; } }

		public void Add(T item)
		{
			_dispatcher.Invoke(() => Insert(_items.Count, item));
		}

		public void Insert(int index, T item)
		{
			_dispatcher.Invoke(() =>
			{
				_items.Insert(index, item);
				Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
			});
		}

		public bool Remove(T item)
		{
			return _dispatcher.Invoke(() =>
			{
				int index = _items.IndexOf(item);
				if (index >= 0)
				{
					RemoveAt(index);
				}
				return index >= 0;
			});
		}

		public void RemoveAt(int index)
		{
			_dispatcher.Invoke(() =>
			{
				T item = _items[index];
				_items.RemoveAt(index);
				Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			});
		}

		public void Clear()
		{
			_dispatcher.Invoke(() =>
			{
				_items.Clear();
				Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			});
		}

		public int IndexOf(T item) { return _dispatcher.Invoke(() => _items.IndexOf(item)); }

		public bool Contains(T item) { return _dispatcher.Invoke(() => _items.Contains(item)); }

		public void CopyTo(T[] array, int arrayIndex) { _dispatcher.Invoke(() => _items.CopyTo(array, arrayIndex)); }

		/// <summary>
		/// Enumerates a copy, so a change made meanwhile does not break the enumeration.
		/// </summary>
		public IEnumerator<T> GetEnumerator() { return _dispatcher.Invoke(() => _items.ToList()).GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		private void Raise(NotifyCollectionChangedEventArgs e)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, e);
			}
		}
	}
}
