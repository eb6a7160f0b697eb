// Stand-in for the game server's asset downloads (ResourceManager: /asset//<version>/Android/<bundle>).
// A bundle is a zip of named files (asset name = file name without extension). The manifest bundle,
// named after the platform ("Android"), holds AssetBundleManifest.json:
// {"bundles": {"<name>": {"hash": "<md5 hex of the bundle>", "dependencies": []}, ...}}.
// Bundles: master_data (data/master/*.json), and bgm and se left empty (AudioManager loads them at
// start; the project ships no sound).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public sealed partial class Server
	{
		const string MANIFEST_BUNDLE = "Android";

		readonly Dictionary<string, byte[]> m_Bundles = new Dictionary<string, byte[]>();

		void BuildBundles()
		{
			m_Bundles["master_data"] = Zip(Directory.GetFiles(Path.Combine(m_DataFolder, "master"), "*.json")
				.OrderBy(f => f, StringComparer.Ordinal)
				.ToDictionary(f => Path.GetFileName(f), f => File.ReadAllBytes(f)));
			m_Bundles["bgm"] = Zip(new Dictionary<string, byte[]>());
			m_Bundles["se"] = Zip(new Dictionary<string, byte[]>());

			var list = m_Bundles.ToDictionary(b => b.Key, b => (object)new Dictionary<string, object>
			{
				["hash"] = Convert.ToHexString(MD5.HashData(b.Value)).ToLowerInvariant(),
				["dependencies"] = new List<object>(),
			});
			string manifest = ToJson(new Dictionary<string, object> { ["bundles"] = list });
			m_Bundles[MANIFEST_BUNDLE] = Zip(new Dictionary<string, byte[]> { ["AssetBundleManifest.json"] = Encoding.UTF8.GetBytes(manifest) });
		}

		/// <summary>Any path under /asset/ whose last segment names a bundle; the version part is not checked.</summary>
		void ServeBundle(HttpListenerContext ctx, string path)
		{
			byte[] data;
			bool found = m_Bundles.TryGetValue(path.Substring(path.LastIndexOf('/') + 1), out data);
			Report(path + " -> " + (found ? 200 : 404));
			Send(ctx, found ? 200 : 404, "application/octet-stream", found ? data : new byte[0]);
		}

		/// <summary>A zip with a fixed date on each entry, so the same files give the same bytes and hash.</summary>
		static byte[] Zip(Dictionary<string, byte[]> files)
		{
			var stream = new MemoryStream();
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				foreach (var file in files)
				{
					ZipArchiveEntry entry = zip.CreateEntry(file.Key);
					entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
					using (Stream s = entry.Open()) s.Write(file.Value, 0, file.Value.Length);
				}
			}
			return stream.ToArray();
		}
	}
}
