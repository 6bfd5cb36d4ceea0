/*
 * Defines the serializable records that describe a level layout. LevelData is a container for the
 * decoration type, bricks, level objects and walls. The other records cover level objects,
 * movement paths, wall sections and walls. Each record is filled in its constructor from a scene
 * config or game object, copying local transform values. Each ToJson builds a JSONObject, passing
 * vectors and colors through JsonHelper. A wall's JSON nests its sections' JSON, and a moving
 * brick's path is written with Path.ToJson.
 */
using UnityEngine;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Save.Configs;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
	[System.Serializable]
	public class LevelData 
	{
        public DecorationType DecorationType;
        public BrickData[] Bricks;
        public LevelObjectData[] LevelObjects;
        public WallData[] Walls;
        
        /// <summary>
        /// The default is an empty layout: Simple decoration and empty arrays rather than null.
        /// </summary>
        public LevelData()
        {
            DecorationType = DecorationType.Simple;
            Bricks = new BrickData[0];
            LevelObjects = new LevelObjectData[0];
            Walls = new WallData[0];
        }
    }
	
	[System.Serializable]
	
	public class LevelObjectData
	{
		public string Tag;
		public Vector3 Position;
		public Vector3 Rotation;
		//данные для BombBrick
		public float BombDelay;
		public float BombRadius;
		public int BombDamage;
		//данные для WagonBrick
		public float WagonDistance;
		public float WagonMoveTime;
		//данные для CannonBrick
		public float CannonCoreSpeed;
		public int CannonCoreDamage;
		
		/// <summary>
		/// Copies every kind-specific value whatever the tag; ToJson decides which ones are
		/// written.
		/// </summary>
		public LevelObjectData(LevelObjectConfig levelObjectConfig)
		{
			Tag = levelObjectConfig.gameObject.tag;
			Position = levelObjectConfig.transform.localPosition;
			// localEulerAngles returns degrees in the range [0, 360), so a rotation set as -90
			// reads back as 270.
			Rotation = levelObjectConfig.transform.localEulerAngles;
			
			BombDelay = levelObjectConfig.BombDelay;
			BombRadius = levelObjectConfig.BombRadius;
			BombDamage = levelObjectConfig.BombDamage;
			
			WagonDistance = levelObjectConfig.WagonDistance;
			WagonMoveTime = levelObjectConfig.WagonMoveTime;
			
			CannonCoreSpeed = levelObjectConfig.CannonCoreSpeed;
			CannonCoreDamage = levelObjectConfig.CannonCoreDamage;
		}
		
		public JSONObject ToJson()
		{
			JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
			result.AddField("Tag", Tag);
			result.AddField("Position", JsonHelper.ToJson(Position));
			result.AddField("Rotation", JsonHelper.ToJson(Rotation));
			
			// A tag matches at most one of these checks, so at most one kind-specific group is
			// added.
			if (Tag == "BombBrick")
			{
				result.AddField("BombDelay", BombDelay);
				result.AddField("BombRadius", BombRadius);
				result.AddField("BombDamage", BombDamage);
			}
			if (Tag == "WagonBrick")
			{
				result.AddField("WagonDistance", WagonDistance);
				result.AddField("WagonMoveTime", WagonMoveTime);
			}
			if (Tag == "CannonBrick")
			{
				result.AddField("CannonCoreSpeed", CannonCoreSpeed);
				result.AddField("CannonCoreDamage", CannonCoreDamage);
			}
			

			return result;
		}
	}
	
	[System.Serializable]
	public class Path {
		/// <summary>
		/// The defaults give a visible blue path with no points.
		/// </summary>
		public bool IsShow = true;
		public Color Color = Color.blue;
		public Vector3[] Points = new Vector3[0];
		
		public JSONObject ToJson()
		{
			JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
			result.AddField("IsShow", IsShow);
			result.AddField("Color", JsonHelper.ToJson(Color));
			
			JSONObject jsonPoints = new JSONObject(JSONObject.Type.ARRAY);
			// Points are written in array order, which preserves the sequence of the path.
			for (int i = 0; i < Points.Length; i++)
			{
				jsonPoints.Add(JsonHelper.ToJson(Points[i]));
			}
			result.AddField("Points", jsonPoints);
			
			return result;
		}
	}
	
	[System.Serializable]
	public class SectionData
	{
		public string Tag;
		public Vector3 Position;

        public SectionData(GameObject sectionObject)
	    {
		    Position = sectionObject.transform.localPosition;
	        Tag = sectionObject.tag;
	    }

	    public JSONObject ToJson()
	    {
	        JSONObject result = new JSONObject();
			result.AddField("Tag", Tag);
			result.AddField("Position", JsonHelper.ToJson(Position));
	        
	        return result;
	    }
    }
			
	[System.Serializable]
	public class WallData 
	{
		public string Category;
	    public Vector3 Position;
	    public SectionData[] Sections;
	    
        public WallData(WallConfig wallConfig)
	    {
		    // Holds the enum member's name, produced by ToString.
		    Category = wallConfig.ProtectiveWallCategory.ToString();
	        Position = wallConfig.transform.localPosition;
	        // Creates one SectionData per section game object, in Sections order, each capturing
	        // its own tag and local position.
	        Sections = wallConfig.Sections
				.Select(go => new SectionData(go))
		        .ToArray();
	    }
        
		public JSONObject ToJson()
		{
			// Sections are serialized first and then added after Category and Position.
			JSONObject jsonSections = new JSONObject(JSONObject.Type.ARRAY);
	        for (int i = 0; i < Sections.Length; i++)
	        {
	            jsonSections.Add(Sections[i].ToJson());
	        }
	        
	        JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
	        result.AddField("Category", Category); 
	        result.AddField("Position", JsonHelper.ToJson(Position));
			result.AddField("Sections", jsonSections);
			
	        return result;
		}
	}
}
