/*
 * Holds one shared key-to-text table filled from JSON and looks texts up by key. setLanguage
 * empties the table and then calls appendLanguage. appendLanguage copies every top-level pair of a
 * JSON object, so a repeated key takes the later file's text, and it ignores input that is not a
 * JSON object. text returns the key itself when there is no entry. The dialog helpers pair a
 * looked-up text, with {0} and {1} filled in, and an optional callback.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace TextLocalization
{
	public class Dialog
	{
		public string key;
		public string text;
		public GenericCallback<bool> callback;

		public Dialog(string key, string text, GenericCallback<bool> callback)
		{
			this.key = key;
			this.text = text;
			this.callback = callback;
		}
	}

	public static class Language
	{
		private static Dictionary<string, string> texts = new Dictionary<string, string>();

		public static void loadFromResources(string path)
		{
			// If the resource is missing, the table is left as it was.
			TextAsset file = (TextAsset)Resources.Load(path);
			if (file != null)
				setLanguage(file.text);
		}

		public static void setLanguage(string fileText)
		{
			texts.Clear();
			appendLanguage(fileText);
		}

		public static void appendLanguage(string fileText)
		{
			JSONClass json = JSONNode.Parse(fileText) as JSONClass;
			if (json == null)
				return;
			for (int i = 0; i < json.Count; i++)
				texts[json.getKeyAt(i)] = json[i].Value;
		}

		public static string text(string key)
		{
			string found;
			if (key != null && texts.TryGetValue(key, out found))
				return found;
			// For example, an unknown key "abc" comes back as "abc", so the screen shows the key.
			return key;
		}

		public static string text(string key, string arg)
		{
			return text(key).Replace("{0}", arg);
		}

		public static Dialog dialog(string key)
		{
			return new Dialog(key, text(key), null);
		}

		public static Dialog dialog(string key, GenericCallback<bool> callback)
		{
			return new Dialog(key, text(key), callback);
		}

		public static Dialog dialog(string key, string arg, GenericCallback<bool> callback)
		{
			return new Dialog(key, text(key, arg), callback);
		}

		public static Dialog dialog(string key, string arg0, string arg1, GenericCallback<bool> callback)
		{
			return new Dialog(key, text(key).Replace("{0}", arg0).Replace("{1}", arg1), callback);
		}
	}
}
