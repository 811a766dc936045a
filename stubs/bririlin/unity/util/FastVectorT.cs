// Stand-in for the in-house framework's typed list (bririlin.unity.util.FastVector<T>): public
// elementData and elementCount like java.util.Vector's protected fields. FastVector is FastVector<object>.
namespace bririlin.unity.util
{
	public class FastVector<T>
	{
		public T[] elementData;
		public int elementCount;

		public FastVector()
		{
			elementData = new T[10];
		}

		public int Size()
		{
			return elementCount;
		}

		public T ElementAt(int index)
		{
			if (index >= elementCount) {
				throw new System.IndexOutOfRangeException(index + " >= " + elementCount);
			}
			return elementData[index];
		}

		public T LastElement()
		{
			if (elementCount == 0) {
				throw new System.InvalidOperationException("FastVector is empty");
			}
			return elementData[elementCount - 1];
		}

		public int IndexOf(T obj)
		{
			for (int i = 0; i < elementCount; i++) {
				if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(elementData[i], obj)) {
					return i;
				}
			}
			return -1;
		}

		public void AddElement(T obj)
		{
			EnsureCapacity(elementCount + 1);
			elementData[elementCount++] = obj;
		}

		public void InsertElementAt(T obj, int index)
		{
			if (index > elementCount) {
				throw new System.IndexOutOfRangeException(index + " > " + elementCount);
			}
			EnsureCapacity(elementCount + 1);
			System.Array.Copy(elementData, index, elementData, index + 1, elementCount - index);
			elementData[index] = obj;
			elementCount++;
		}

		public void RemoveElementAt(int index)
		{
			if (index >= elementCount) {
				throw new System.IndexOutOfRangeException(index + " >= " + elementCount);
			}
			elementCount--;
			System.Array.Copy(elementData, index + 1, elementData, index, elementCount - index);
			elementData[elementCount] = default(T);
		}

		public bool RemoveElement(T obj)
		{
			int i = IndexOf(obj);
			if (i < 0) {
				return false;
			}
			RemoveElementAt(i);
			return true;
		}

		public void RemoveAllElements()
		{
			System.Array.Clear(elementData, 0, elementCount);
			elementCount = 0;
		}

		// empties the list but leaves the old references in the array (no clearing cost)
		public void RemoveAllElementsKeep()
		{
			elementCount = 0;
		}

		private void EnsureCapacity(int min)
		{
			if (min > elementData.Length) {
				T[] data = new T[System.Math.Max(min, elementData.Length * 2)];
				System.Array.Copy(elementData, data, elementCount);
				elementData = data;
			}
		}
	}
}
