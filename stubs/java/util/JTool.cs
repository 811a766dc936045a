// Stand-in for the J2ME runtime shim's helper for Java's multi-dimensional `new T[a][b]...`:
// builds a jagged array of the given sizes; levels past the given sizes stay null.
namespace java.util
{
	public static class JTool
	{
		public static T MakeArray<T>(params int[] sizes)
		{
			return (T) (object) MakeLevel(typeof(T), sizes, 0);
		}

		private static System.Array MakeLevel(System.Type arrayType, int[] sizes, int depth)
		{
			System.Type elementType = arrayType.GetElementType();
			System.Array array = System.Array.CreateInstance(elementType, sizes[depth]);
			if (depth + 1 < sizes.Length && elementType.IsArray)
			{
				for (int i = 0; i < sizes[depth]; i++)
				{
					array.SetValue(MakeLevel(elementType, sizes, depth + 1), i);
				}
			}
			return array;
		}
	}
}
