// Stand-in for the J2ME runtime shim's java.io.ByteArrayInputStream.
namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		public ByteArrayInputStream(byte[] buf)
		{
			this.buf_ = buf;
			this.pos_ = 0;
		}

		public override int Read()
		{
			return this.pos_ < this.buf_.Length ? this.buf_[this.pos_++] : -1;
		}

		protected byte[] buf_;
		protected int pos_;
	}
}
