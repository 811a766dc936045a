// Stand-in for the J2ME runtime shim's java.io.ByteArrayOutputStream.
namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		public ByteArrayOutputStream()
		{
			this.buf_ = new System.IO.MemoryStream();
		}

		public override void Write(int b)
		{
			this.buf_.WriteByte((byte) b);
		}

		public override void Write(byte[] b, int off, int len)
		{
			this.buf_.Write(b, off, len);
		}

		public byte[] ToByteArray()
		{
			return this.buf_.ToArray();
		}

		protected System.IO.MemoryStream buf_;
	}
}
