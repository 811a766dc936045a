// Stand-in for the J2ME runtime shim's java.io.InputStream.
namespace java.io
{
	public abstract class InputStream
	{
		// next byte 0..255, or -1 at the end
		public abstract int Read();

		public virtual int Read(byte[] b)
		{
			return this.Read(b, 0, b.Length);
		}

		public virtual int Read(byte[] b, int off, int len)
		{
			int n = 0;
			for (; n < len; n++)
			{
				int c = this.Read();
				if (c == -1)
				{
					return n == 0 && len > 0 ? -1 : n;
				}
				b[off + n] = (byte) c;
			}
			return n;
		}

		public virtual void Close()
		{
		}
	}
}
