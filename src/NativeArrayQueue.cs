/// <summary>
/// A first-in first-out queue over an array. It doubles when full.
/// </summary>
public class NativeArrayQueue<T> {
  private T[] _items;
  private int _head;
  private int _count;

  public NativeArrayQueue(int capacity) {
    _items = new T[capacity];
  }

  public void Enqueue(T item) {
    if (_count == _items.Length) {
      // Copies oldest first into slots 0 onward, so the head resets to 0: length 4 with head 2
      // moves slots 2, 3, 0, 1 to slots 0 to 3 of the new length-8 array.
      var grown = new T[_items.Length * 2];
      for (int i = 0; i < _count; i++)
        grown[i] = _items[(_head + i) % _items.Length];
      _items = grown;
      _head  = 0;
    }
    _items[(_head + _count) % _items.Length] = item;
    _count++;
  }

  public T Dequeue() {
    T item = _items[_head];
    // Clearing the slot drops the queue's reference to the item.
    _items[_head] = default(T);
    _head = (_head + 1) % _items.Length;
    _count--;
    return item;
  }

  public bool HasItems() {
    return _count > 0;
  }
}
