/*
 * Loads a JSON document from the first Headings row in the data store into a static dictionary,
 * once, keyed by name, with a title and body for each entry. The typed getters build a key from a
 * group number, block, metal class, period or trend, then look it up. They return null when the
 * key is absent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObtaRo {
	/*********************************************************************************
	* This class returns various headings that are used throughout the app.
	******************/
	public class Headings : BaseHeadings {
		/******************************************************
		* This static bit reads the groups, blocks, period, classification, and
		* trends info into a single dictionary.
		******************/
		private static Dictionary<string, Data> headings = null;
		private static void Initialise(){
			if (headings != null){return;}
			// The dictionary is assigned before parsing, so an exception leaves only the entries
			// added so far, and loading is never attempted again.
			headings = new Dictionary<string, Data>();

			Headings heading = TorratiaData.Instance().Connection().Table<Headings>().First();
			if (heading != null){
				try{
					// The stored body must be a JSON object whose properties each carry "body" and
					// "title" values.
					JObject jsonobj = (JObject)JsonConvert.DeserializeObject(heading.body);
					foreach (var jsonitem in jsonobj){
						var dataitem = new Data() {
							Body = jsonitem.Value["body"].ToString(), Title = jsonitem.Value["title"].ToString()
						};
						
						headings.Add(jsonitem.Key,dataitem);
					}					
				} catch (Exception e){
				}
			}
		}
		
		static private Data? Get(string value){
			Initialise();
			Data? returnitem = null;
			try{
				// A missing key throws KeyNotFoundException, which is caught so callers get null
				// instead.
				returnitem = headings[value];
			} catch (Exception e){// Not a problem as might not be an indicator
				returnitem =  null;
			}
			return returnitem;
		}
		
		public static Data? GetGroup(int group){
			// Group 3, for example, looks up "group_3".
			return Get("group_" + group.ToString());
		}

		public static Data? GetBlock(Blocks.Block block){
			return Get("block_" + block.ToString());
		}

		public static Data? GetClassification(Classification.Metal classification){
			if (classification == Classification.Metal.Metal){
				return Get("metal");
			} 
			// Every value other than Metal falls through to the "nonmetal" entry.
			return Get("nonmetal");
		}

		public static Data? GetPeriod(Classification.Period period){
			if (period == Classification.Period.Actinides){
				return Get("actinides");
			} else if (period == Classification.Period.Lanthanides){
				return Get("lanthanides");
			}
			// Other periods use their numeric enum value, so a value of 4 gives "period_4".
			return Get("period_" + ((int)period).ToString());
		}

		public static Data? GetTrend(Trends.Trend trend){
			// The key is the enum member name exactly as declared.
			return Get(trend.ToString());
		}
		
		public struct Data {
			public string Title;
			public string Body;
		}
	}
}
