// Stand-in for the framework's resource set (bririlin.unity.ui.ResourceManager): reads the plain-text
// descriptors named at construction from the record's jar (image lines "width<TAB>height"; seb lines
// "name<TAB>frames<TAB>layers<TAB>width<TAB>height<TAB>attack frame", later columns optional) and makes blank
// placeholders of those sizes; entries past a descriptor (or without one) are small placeholders.
using System.Text;

namespace bririlin.unity.ui
{
	public class ResourceManager
	{
		private const int DEFAULT_SEBS = 256;
		private const int DEFAULT_IMAGES = 64;
		private const int DEFAULT_SOUNDS = 64;
		private const int DEFAULT_SIZE = 16;

		public Seb[] seb;
		public Image[] img;
		public SoundBase[] sound;

		private readonly string imgInf_;
		private readonly string sebInf_;

		public ResourceManager(string imgInf) : this(imgInf, null, null, null, null, null, null)
		{
		}

		public ResourceManager(string imgInf, string sebInf, object a2, object a3, object a4, object a5, object a6)
		{
			imgInf_ = imgInf;
			sebInf_ = sebInf;
			img = new Image[DEFAULT_IMAGES];
			for (int i = 0; i < img.Length; i++) {
				img[i] = new Image(DEFAULT_SIZE, DEFAULT_SIZE);
			}
			seb = new Seb[DEFAULT_SEBS];
			for (int i = 0; i < seb.Length; i++) {
				seb[i] = new Seb(this, null, 1, 1, DEFAULT_SIZE, DEFAULT_SIZE, -1);
			}
			sound = new SoundBase[DEFAULT_SOUNDS];
			for (int i = 0; i < sound.Length; i++) {
				sound[i] = new SoundBase();
			}
		}

		public void Load(byte[] jar, int flags)
		{
			if (jar == null) {
				return;
			}
			JarInflater ji = new JarInflater(jar);
			string[] lines = ReadLines(ji, imgInf_);
			if (lines != null) {
				for (int i = 0; i < lines.Length && i < img.Length; i++) {
					string[] c = lines[i].Split('\t');
					img[i] = new Image(Column(c, 0, DEFAULT_SIZE), Column(c, 1, DEFAULT_SIZE));
				}
			}
			lines = ReadLines(ji, sebInf_);
			if (lines != null) {
				for (int i = 0; i < lines.Length && i < seb.Length; i++) {
					string[] c = lines[i].Split('\t');
					seb[i] = new Seb(this, c[0], Column(c, 1, 1), Column(c, 2, 1), Column(c, 3, DEFAULT_SIZE), Column(c, 4, DEFAULT_SIZE), Column(c, 5, -1));
				}
			}
			ji.Close();
		}

		private static string[] ReadLines(JarInflater ji, string name)
		{
			byte[] data = name == null ? null : ji.GetEntry(name);
			if (data == null) {
				return null;
			}
			return Encoding.UTF8.GetString(data).Replace("\r", "").TrimEnd('\n').Split('\n');
		}

		private static int Column(string[] c, int index, int def)
		{
			int v;
			return index < c.Length && int.TryParse(c[index], out v) ? v : def;
		}

		public void Dispose()
		{
		}

		public void DrawSeb(Graphics g, float x, float y, int index) { }
		public void DrawSeb(Graphics g, float x, float y, int index, int frame) { }
		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int layer) { }
		public void DrawSebAnchor(Graphics g, float x, float y, int index, int anchor) { }
		public void DrawSebAnchor(Graphics g, float x, float y, int index, int frame, int anchor) { }
	}
}
