/*
 * Loads a word-to-entry glossary once, when the type is first used, and answers lookups from
 * memory. The constructor queries the glossary table and parses each row's body as a JSON object.
 * In that object, keys are words and object values hold title and body strings. The results fill
 * the dictionary that Get reads.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObtaRo
{
	public class GlossaryData
	{
		public class GlossaryEntry
		{
			public string Title { get; private set; }
			public string Body { get; private set; }

			public GlossaryEntry(string title, string body)
			{
				Title = title;
				Body = body;
			}
		}
		private Dictionary<string, GlossaryEntry> entries = new Dictionary<string, GlossaryEntry>();


		static GlossaryData instance = new GlossaryData();
		private GlossaryData()
		{
			List<Glossary> glossary = TorratiaData.Instance().Connection().Query<Glossary>("SELECT * FROM glossary");
			foreach (Glossary row in glossary)
			{
				JObject words = (JObject)JsonConvert.DeserializeObject(row.body);
				foreach (KeyValuePair<string, JToken> item in words)
				{
					string word = item.Key;

					// Values that are not JSON objects are skipped.
					if (item.Value.Type == JTokenType.Object)
					{
						JObject body = (JObject)item.Value;
						string content = (string)body["body"];
						string title = (string)body["title"];

						// Dictionary.Add throws if the same word appears twice.
						entries.Add(word, new GlossaryEntry(title, content));
					}
				}
				return;
			}
		}
		public static GlossaryData Instance { get { return instance; } }

		public GlossaryEntry Get(string value)
		{
			// A word that is not present gives null rather than an exception.
			if (entries.ContainsKey(value)) return entries[value];
			return null;
		}
	}
}
