// Stand-in for the in-house framework's stream helpers (bririlin.unity.util.StreamUtil): numbers
// big-endian like java.io.DataOutputStream; a string is a 16-bit byte count and its UTF-8 bytes; a
// block written with a length is a 32-bit byte count and the bytes. Reading past the end throws.
using java.io;

namespace bririlin.unity.util
{
	public static class StreamUtil
	{
		private static int ReadUnsigned(InputStream s)
		{
			int b = s.Read();
			if (b < 0) {
				throw new System.IO.EndOfStreamException();
			}
			return b;
		}

		public static sbyte ReadByte(InputStream s)
		{
			return (sbyte)ReadUnsigned(s);
		}

		public static bool ReadBoolean(InputStream s)
		{
			return ReadUnsigned(s) != 0;
		}

		public static int ReadShort(InputStream s)
		{
			int hi = ReadUnsigned(s);
			return (short)((hi << 8) | ReadUnsigned(s));
		}

		public static int ReadInt(InputStream s)
		{
			int v = 0;
			for (int i = 0; i < 4; i++) {
				v = (v << 8) | ReadUnsigned(s);
			}
			return v;
		}

		public static float ReadFloat(InputStream s)
		{
			return System.BitConverter.Int32BitsToSingle(ReadInt(s));
		}

		public static string ReadString(InputStream s)
		{
			int length = ReadShort(s) & 0xffff;
			return System.Text.Encoding.UTF8.GetString(Read(s, length));
		}

		// exactly `size` bytes
		public static byte[] Read(InputStream s, int size)
		{
			byte[] data = new byte[size];
			for (int i = 0; i < size; i++) {
				data[i] = (byte)ReadUnsigned(s);
			}
			return data;
		}

		// a block written with its length, or (withLength false) the rest of the stream
		public static byte[] Read(InputStream s, bool withLength)
		{
			if (withLength) {
				return Read(s, ReadInt(s));
			}
			System.IO.MemoryStream rest = new System.IO.MemoryStream();
			for (int b = s.Read(); b >= 0; b = s.Read()) {
				rest.WriteByte((byte)b);
			}
			return rest.ToArray();
		}

		public static void WriteByte(OutputStream s, sbyte v)
		{
			s.Write(v & 0xff);
		}

		public static void WriteBoolean(OutputStream s, bool v)
		{
			s.Write(v ? 1 : 0);
		}

		public static void WriteShort(OutputStream s, short v)
		{
			s.Write((v >> 8) & 0xff);
			s.Write(v & 0xff);
		}

		public static void WriteInt(OutputStream s, int v)
		{
			s.Write((v >> 24) & 0xff);
			s.Write((v >> 16) & 0xff);
			s.Write((v >> 8) & 0xff);
			s.Write(v & 0xff);
		}

		public static void WriteFloat(OutputStream s, float v)
		{
			WriteInt(s, System.BitConverter.SingleToInt32Bits(v));
		}

		public static void WriteString(OutputStream s, string v)
		{
			byte[] data = System.Text.Encoding.UTF8.GetBytes(v);
			WriteShort(s, (short)data.Length);
			s.Write(data);
		}

		public static void Write(OutputStream s, byte[] data)
		{
			s.Write(data);
		}

		public static void Write(OutputStream s, byte[] data, bool withLength)
		{
			if (withLength) {
				WriteInt(s, data.Length);
			}
			s.Write(data);
		}
	}
}
