// Stand-in for the framework's jar reader (bririlin.unity.ui.JarInflater): reads a zip held in bytes.
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.ui
{
	public class JarInflater
	{
		private ZipArchive zip_;

		public JarInflater(byte[] data)
		{
			zip_ = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
		}

		// the entry's bytes, or null when the jar has no such entry
		public byte[] GetEntry(string name)
		{
			ZipArchiveEntry entry = zip_.GetEntry(name);
			if (entry == null) {
				return null;
			}
			using (Stream s = entry.Open()) {
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}

		public void Close()
		{
			zip_.Dispose();
		}
	}
}
