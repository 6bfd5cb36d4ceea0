/*
 * Serializable area settings that ToJson writes as an object with IsShow, Color through
 * JsonHelper, and a Regions array built from each Region's own ToJson; Regions must not be null.
 */
using Welvalin.Shared.Scripts.Helpers;

namespace Welvalin.Bricks.BrickSkills
{
	[System.Serializable]
	public struct Area
	{
		public bool IsShow;
		public UnityEngine.Color Color;
		public Region[] Regions;
		public JSONObject ToJson()
		{
			var json = new JSONObject(JSONObject.Type.OBJECT);
			
			json.AddField(nameof(IsShow), IsShow);
			json.AddField(nameof(Color), JsonHelper.ToJson(Color));

			var regionsJson = new JSONObject(JSONObject.Type.ARRAY);
			for (var i = 0; i < Regions.Length; i++) 
					regionsJson.Add(Regions[i].ToJson());
            
			json.AddField(nameof(Regions), regionsJson);
            
			return json;
		}
	}
}
