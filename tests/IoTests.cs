using bririlin.unity.io;
using Xunit;

public class IoTests
{
	[Fact]
	public void BitsReadBackIncludingPartialByteAndSkip()
	{
		int[] bits = { 1, 0, 1, 1, 0, 0, 1, 0, 1, 1, 1, 0, 1 };
		BitArrayOutputStream bos = new BitArrayOutputStream();
		foreach (int b in bits)
		{
			bos.Write(b);
		}
		byte[] data = bos.ToByteArray();
		Assert.Equal(new byte[] { 0x4D, 0x17 }, data);
		// the pending byte is written once; every bit counts
		Assert.Equal(data, bos.ToByteArray());
		Assert.Equal(bits.Length, bos.BitCount());

		BitArrayInputStream bis = new BitArrayInputStream(data);
		for (int i = 0; i < 6; i++)
		{
			Assert.Equal(bits[i], bis.Read());
		}
		Assert.Equal(3, bis.Skip(3));
		for (int i = 9; i < bits.Length; i++)
		{
			Assert.Equal(bits[i], bis.Read());
		}
		// the partial last byte is padded with zero bits, then the stream ends
		Assert.Equal(3, bis.Skip(10));
		Assert.Equal(-1, bis.Read());

		// a reset drops the pending bits and the count
		bos.Reset();
		bos.Write(1);
		bos.Write(1);
		bos.Write(1);
		bos.Reset();
		for (int i = 0; i < 8; i++)
		{
			bos.Write(0);
		}
		Assert.Equal(new byte[] { 0x00 }, bos.ToByteArray());
		Assert.Equal(8, bos.BitCount());
	}

	[Fact]
	public void ByteListWritesAcrossBufferBoundary()
	{
		ByteListOutputStream blos = new ByteListOutputStream();
		byte[] expected = new byte[600];
		for (int i = 0; i < expected.Length; i++)
		{
			expected[i] = (byte) (i * 7 + 3);
		}
		blos.Write(expected, 0, 250);
		for (int i = 250; i < 260; i++)
		{
			blos.Write(expected[i]);
		}
		blos.Write(expected, 260, 340);

		Assert.Equal(600, blos.Size());
		Assert.Equal(expected, blos.ToByteArray());
		Assert.Equal(expected[250..270], blos.ToByteArray(250, 20));
		Assert.Equal(expected[500..600], blos.ToByteArray(500, 100));
	}
}
