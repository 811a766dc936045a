using System;
using System.IO;
using System.IO.Compression;

namespace bririlin.unity.io
{
	/// <summary>
	/// レコードストア.
	/// 同梱データ: data フォルダ(実行ファイルか作業フォルダから上へ探す)の中のファイルかフォルダ.
	/// フォルダは読むときにjar(zip)にまとめる.
	/// レコード1: 0=lang 1=table 2=res 3=event 6=season (それ以外は recID_番号).
	/// セーブ: 環境変数 NINJA_SAVE_DIR のフォルダ(既定 ./saves)に名前ごとのファイル.
	/// </summary>
	public static class RecordStore
	{
		private static readonly string[] RECORD1 = { "lang", "table", "res", "event", null, null, "season" };

		private static string dataDir_;

		/// <summary>同梱データのレコード(無ければnull)</summary>
		public static byte[] ReadRecord(int id, int index)
		{
			string name = "rec" + id + "_" + index;
			if (id == 1 && index < RECORD1.Length && RECORD1[index] != null)
			{
				name = RECORD1[index];
			}
			return ReadData(name);
		}

		/// <summary>data フォルダの中のファイル、またはフォルダをjarにしたもの(無ければnull)</summary>
		public static byte[] ReadData(string name)
		{
			string path = Path.Combine(GetDataDir(), name);
			if (Directory.Exists(path))
			{
				return Jar(path);
			}
			if (File.Exists(path))
			{
				return File.ReadAllBytes(path);
			}
			return null;
		}

		private static string GetDataDir()
		{
			if (dataDir_ == null)
			{
				dataDir_ = FindDataDir(AppContext.BaseDirectory) ?? FindDataDir(Directory.GetCurrentDirectory()) ?? "data";
			}
			return dataDir_;
		}

		private static string FindDataDir(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string data = Path.Combine(d.FullName, "data");
				if (Directory.Exists(Path.Combine(data, RECORD1[0])))
				{
					return data;
				}
			}
			return null;
		}

		private static byte[] Jar(string dir)
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					string entry = Path.GetRelativePath(dir, file).Replace(Path.DirectorySeparatorChar, '/');
					using (Stream s = zip.CreateEntry(entry).Open())
					{
						byte[] bytes = File.ReadAllBytes(file);
						s.Write(bytes, 0, bytes.Length);
					}
				}
			}
			return ms.ToArray();
		}

		private static string GetSaveDir()
		{
			string dir = Environment.GetEnvironmentVariable("NINJA_SAVE_DIR");
			return string.IsNullOrEmpty(dir) ? "saves" : dir;
		}

		/// <summary>セーブを書く</summary>
		public static void WriteRecord(string name, byte[] data)
		{
			Directory.CreateDirectory(GetSaveDir());
			File.WriteAllBytes(Path.Combine(GetSaveDir(), name), data);
		}

		/// <summary>セーブを読む(無ければnull)</summary>
		public static byte[] ReadRecord(string name)
		{
			string path = Path.Combine(GetSaveDir(), name);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		/// <summary>セーブを消す</summary>
		public static void DeleteRecord(string name)
		{
			string path = Path.Combine(GetSaveDir(), name);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
