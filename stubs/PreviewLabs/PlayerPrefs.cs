// Stand-in for PreviewLabs.PlayerPrefs (a third-party prefs script that is not in this repository):
// the values are kept in a file in Application.persistentDataPath, read at first use (and again when that folder changes), written by Flush.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PreviewLabs {
	public static class PlayerPrefs {
		internal static string s_folder;
		private static Dictionary<string, string> s_values;

		private static string FilePath { get { return Path.Combine(s_folder, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Values {
			get {
				if(s_folder != Application.persistentDataPath) {
					s_folder = Application.persistentDataPath;
					s_values = new Dictionary<string, string>();
					if(File.Exists(FilePath)) {
						foreach(string line in File.ReadAllLines(FilePath)) {
							string[] pair = line.Split('\t', 2);
							s_values[pair[0]] = pair[1];
						}
					}
				}
				return s_values;
			}
		}

		public static string GetString(string key) {
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static int GetInt(string key) {
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue) {
			int value;
			return int.TryParse(GetString(key), out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) {
			Values[key] = value;
		}

		public static void SetInt(string key, int value) {
			Values[key] = value.ToString();
		}

		public static void Flush() {
			List<string> lines = Values.Select(pair => pair.Key + "\t" + pair.Value).ToList();
			Directory.CreateDirectory(s_folder);
			File.WriteAllLines(FilePath, lines);
		}
	}
}
