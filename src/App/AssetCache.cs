/*
 * Loads files from one asset folder into two sorted lists keyed by file name, choosing text or raw
 * bytes by file extension. Load must run first: it replaces both lists, then passes each listed
 * file, prefixed with a path string, to LoadFile. LoadFile reads text files as UTF-8 and all other
 * files as bytes. The set of text extensions is filled once, in the static constructor, from
 * embedded strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Runtime;

#pragma warning disable 1591

namespace App
{
	internal class AssemblyInfoAttribute : Attribute {
		public AssemblyInfoAttribute(string str)
		{
		}
	}
	internal static class AssetCache {
		private static readonly string[] TextExtensions;
		public static SortedList<string, string> TextFiles;
		public static SortedList<string, byte[]> BinaryFiles;
		static AssetCache()
		{
			// The array length and slot positions come from embedded integers; any slot left unset
			// stays null and matches no extension.
			string[] value = new string[EmbeddedData.ReadInt32(8)];
			value[EmbeddedData.ReadInt32(12)] = StringResources.ReadString(29);
			value[EmbeddedData.ReadInt32(16)] = StringResources.ReadString(36);
			TextExtensions = value;
		}
		public static void Load(Android.Content.Res.AssetManager assets)
		{
			TextFiles = new SortedList<string, string>();
			BinaryFiles = new SortedList<string, byte[]>();
			string[] files = assets.List(StringResources.ReadString(1));
			for (int i = EmbeddedData.ReadInt32(0); i < files.Length; i += EmbeddedData.ReadInt32(4)) {
				string file = files[i];
				LoadFile(assets, StringResources.ReadString(14) + file);
			}
		}
		private static void LoadFile(Android.Content.Res.AssetManager assets, string filePath)
		{
			string filename = Path.GetFileName(filePath);
			string ext = Path.GetExtension(filePath).ToLower();
			bool textFile = TextExtensions.Contains(ext);
			using (Stream input = assets.Open(filePath)) {
				if (textFile) {
					using (StreamReader reader = new StreamReader(input, Encoding.UTF8)) {
						// Add throws if two assets share a file name, since keys drop the folder
						// part.
						TextFiles.Add(filename, reader.ReadToEnd());
						reader.Close();
					}
				} else {
					// Asset streams report no length, so the copy grows as it reads.
					using (MemoryStream ms = new MemoryStream()) {
						input.CopyTo(ms);
						BinaryFiles.Add(filename, ms.ToArray());
						ms.Close();
					}
				}
				input.Close();
			}
		}
	}
}
#pragma warning restore 1591
