/*
 * Loads the texts once, on the first use of Instance, and looks them up by key; an unknown key
 * gives a visible error marker instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SunCubeStudio.Localization
{
	/// <summary>
	/// Texts are key=text lines, from PlayerPrefs LOCALIZE when a content update stored it there,
	/// else from Resources/Localization.
	/// </summary>
	public class LocalizationService
	{
		protected static LocalizationService _instance;

		private Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LocalizationService Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LocalizationService();
					_instance.Initialize();
				}
				return _instance;
			}
		}

		public void Initialize()
		{
			string data = PlayerPrefs.HasKey("LOCALIZE") ? PlayerPrefs.GetString("LOCALIZE") : Resources.Load<TextAsset>("Localization").text;
			texts.Clear();
			foreach (string line in data.Split('\n'))
			{
				// Lines with no '=', or with '=' as the first character, are skipped. The key is
				// trimmed, while the value keeps its spaces and loses only a trailing carriage
				// return; a later duplicate key wins. Example: "title = Hello\r" gives the key
				// "title" and the value " Hello".
				int split = line.IndexOf('=');
				if (split > 0)
					texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
			}
		}

		public string GetTextByKey(string key)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text : "[ERROR KEY " + key + "]";
		}
	}
}
