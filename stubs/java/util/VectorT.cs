// Stand-in for the J2ME runtime shim's java.util.Vector<E>.
namespace java.util
{
	public class Vector<T>
	{
		public Vector()
		{
			this.list_ = new System.Collections.Generic.List<T>();
		}

		public Vector(int initialCapacity)
		{
			this.list_ = new System.Collections.Generic.List<T>(initialCapacity);
		}

		public int Size()
		{
			return this.list_.Count;
		}

		public void Add(T obj)
		{
			this.list_.Add(obj);
		}

		public void AddElement(T obj)
		{
			this.list_.Add(obj);
		}

		public T ElementAt(int index)
		{
			return this.list_[index];
		}

		public T FirstElement()
		{
			return this.list_[0];
		}

		public T LastElement()
		{
			return this.list_[this.list_.Count - 1];
		}

		public int IndexOf(T obj)
		{
			return this.list_.IndexOf(obj);
		}

		public void InsertElementAt(T obj, int index)
		{
			this.list_.Insert(index, obj);
		}

		public void SetElementAt(T obj, int index)
		{
			this.list_[index] = obj;
		}

		public void RemoveElementAt(int index)
		{
			this.list_.RemoveAt(index);
		}

		public bool RemoveElement(T obj)
		{
			return this.list_.Remove(obj);
		}

		public void RemoveAllElements()
		{
			this.list_.Clear();
		}

		protected System.Collections.Generic.List<T> list_;
	}
}
