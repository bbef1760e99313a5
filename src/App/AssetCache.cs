using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Runtime;

#pragma warning disable 1591

	namespace App
	{
		internal class AssemblyInfoAttribute : System.Attribute {
			public AssemblyInfoAttribute(string str)
			{
			}
		}
		#region App.AssetCache
		internal static class AssetCache {
			private static readonly string[] TextExtensions;
			public static System.Collections.Generic.SortedList<string, string> TextFiles;
			public static System.Collections.Generic.SortedList<string, byte[]> BinaryFiles;
			static AssetCache()
			{
				string[] value = new string[global::App.EmbeddedData.ReadInt32(8)];
				value[global::App.EmbeddedData.ReadInt32(12)] = global::App.StringResources.ReadString(29);
				value[global::App.EmbeddedData.ReadInt32(16)] = global::App.StringResources.ReadString(36);
				TextExtensions = value;
			}
			public static void Load(Android.Content.Res.AssetManager assets)
			{
				// Each call replaces both lookups with new empty ones, dropping anything loaded
				// before.
				TextFiles = new System.Collections.Generic.SortedList<string, string>();
				BinaryFiles = new System.Collections.Generic.SortedList<string, byte[]>();
				// AssetManager.List returns bare names, not paths, so each name is joined with a
				// folder prefix before it is opened.
				string[] files = assets.List(global::App.StringResources.ReadString(1));
				for (int i = global::App.EmbeddedData.ReadInt32(0); (i < ((int)(files.Length))); i += global::App.EmbeddedData.ReadInt32(4)) {
					string file = files[i];
					LoadFile(assets, global::App.StringResources.ReadString(14) + file);
				}
			}
			private static void LoadFile(Android.Content.Res.AssetManager assets, string filePath)
			{
				string filename = System.IO.Path.GetFileName(filePath);
				// The extension is lowercased before matching, so ".TXT" and ".txt" are treated
				// the same, assuming TextExtensions holds lowercase entries.
				string ext = System.IO.Path.GetExtension(filePath).ToLower();
				bool textFile = System.Linq.Enumerable.Contains<string>(((System.Collections.Generic.IEnumerable<string>)(global::App.AssetCache.TextExtensions)), ext);
				using (System.IO.Stream input = assets.Open(filePath)) {
					if (textFile) {
						using (System.IO.StreamReader reader = new System.IO.StreamReader(input, System.Text.Encoding.UTF8)) {
							// Keys are file names without their directory, and SortedList.Add
							// throws on a duplicate key, so two assets with the same name abort
							// the whole load.
							TextFiles.Add(filename, reader.ReadToEnd());
							reader.Close();
						}
					} else {
						// Asset streams report no length, so the copy grows as it reads.
						using (System.IO.MemoryStream ms = new System.IO.MemoryStream()) {
							input.CopyTo(ms);
							BinaryFiles.Add(filename, ms.ToArray());
							ms.Close();
						}
					}
					input.Close();
				}
			}
		}
		#endregion
	}
#pragma warning restore 1591
