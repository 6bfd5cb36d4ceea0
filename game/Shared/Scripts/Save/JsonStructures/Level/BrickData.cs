/*
 * Captures one level brick's settings from its BrickConfig into a serializable record and writes
 * that record to a JSONObject. The constructor copies the fields common to every brick, then uses
 * the game object's tag to copy fields for each special brick kind. ToJson writes the common
 * fields, then switches on the stored Tag to add only that kind's fields. The constructor's tag
 * checks and ToJson's cases must name the same tags. ToJson reads per-kind fields that only the
 * matching constructor branch fills.
 */
using UnityEngine;
using Welvalin.Bricks.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Bricks.King;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Scripts.Save.Configs;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Level
{
	[System.Serializable]
	public class BrickData
	{
		/// <summary>
		/// Unity tag of the brick's game object; it selects which per-kind block the constructor
		/// fills and ToJson writes.
		/// </summary>
		public string Tag;
		public bool IsHiddenBrick;
		/// <summary>
		/// Local position, relative to the parent transform.
		/// </summary>
		public Vector3 Position;

		public int Health;
		public bool CanDropBonus;
		public bool CanDropResource;

		/// <summary>
		/// The constructor does not set BonusDropChance or ResourceDropChance, and ToJson does not
		/// write them.
		/// </summary>
		public int BonusDropChance;
		public int ResourceDropChance;
		
		/// <summary>
		/// Holds an empty array when CanDropBonus is false.
		/// </summary>
		public BrickBonusMode[] BonusModes;
	
		/// <summary>
		/// Holds the enum member's name, produced by ToString.
		/// </summary>
		public string ProtectiveWallCategory;
		
		//данные для Brick
		
		public BrickColorName BrickColor;
		
		//данные для SimpletonBrickUnit2

		public float HealDelay;
		public int HealAmount;
		public float HealRadius;
		
		//данные для SimpletonBrickUnit4

		public float MoveTime;
		public float MoveSpeed;
		public Path Path;

		//данные для SimpletonBrickUnit5

		public float ArmorShieldRadius;
		public int ArmorValue;
		
		//данные для KingBrick

		public KingState[] KingStates;
		public Vector3 LeftPosition;
		public Vector3 RightPosition;
		public KingJumpBehaviour.Path[] Paths;

		//FogSkill
		public Area[] Areas;

		//ShieldBrick
		public ShieldOrientation ShieldOrientation;

        /// <summary>
        /// Fills the record from a scene brick. The tag decides which optional groups are copied;
        /// groups for other tags stay at their field defaults.
        /// </summary>
        public BrickData(BrickConfig brickConfig)
		{
			Health = brickConfig.Health;
			ProtectiveWallCategory = brickConfig.ProtectiveWallCategory.ToString();

			Tag = brickConfig.gameObject.tag;
			Position = brickConfig.transform.localPosition;

			IsHiddenBrick = brickConfig.IsHiddenBrick;

			BrickColor = brickConfig.BrickColor;
		
			CanDropBonus = brickConfig.CanDropBonus;
			CanDropResource = brickConfig.CanDropResource;
			// Modes are kept only when bonus drops are enabled; otherwise an empty array replaces
			// them.
			BonusModes = CanDropBonus ? brickConfig.BonusModes : new BrickBonusMode[0];

			if (brickConfig.CompareTag("SimpletonBrickUnit4"))
			{
				MoveTime = brickConfig.MoveTime;
				MoveSpeed = brickConfig.MoveSpeed;
				Path = brickConfig.Path;
			}
			else
			{
				// Bricks that are not SimpletonBrickUnit4 get zero movement values and no path.
				MoveTime = 0;
				MoveSpeed = 0;
				Path = null;
			}

			if (brickConfig.CompareTag("ShieldBrick"))
			{
				// For other tags ShieldOrientation keeps its default enum value.
				ShieldOrientation = brickConfig.ShieldOrientation;
			}

			if (brickConfig.CompareTag("KingBrick"))
			{
				// King data comes from the KingBrick component rather than from BrickConfig, so
				// that component must be on the same object.
				KingBrick kingBrick = brickConfig.GetComponent<KingBrick>();
				KingStates = kingBrick.Config.KingStates;
				LeftPosition = kingBrick.LeftPosition;
				RightPosition = kingBrick.RightPosition;
				Paths = kingBrick.KingJumpBehaviour.Paths;
				
				// Fog areas are read from the king's FogSkill; only king bricks record them.
				Areas = kingBrick.FogSkill.Areas;
			}

            if (brickConfig.CompareTag("SimpletonBrickUnit2"))
			{
				HealDelay =	brickConfig.HealDelay;
				HealAmount = brickConfig.HealAmount;
				HealRadius = brickConfig.HealRadius;
			}

            if (brickConfig.CompareTag("SimpletonBrickUnit5"))
			{
			    ArmorShieldRadius = brickConfig.ArmorShieldRadius;
			    ArmorValue = brickConfig.ArmorValue;
			}
		}

        public JSONObject ToJson()
        {
            JSONObject result = new JSONObject(JSONObject.Type.OBJECT);
            result.AddField("Tag", Tag);
            result.AddField("IsHiddenBrick", IsHiddenBrick);
            // Vectors are written through JsonHelper.ToJson.
            result.AddField("Position", JsonHelper.ToJson(Position));
            result.AddField("Health", Health);
            result.AddField("CanDropBonus", CanDropBonus);
            result.AddField("CanDropResource", CanDropResource);
            
			// Bonus modes are written only when drops are enabled, and entries with Weight 0 or
			// less are skipped, so weights {5, 0, 2} write two entries.
			if (CanDropBonus)
	        {
	            JSONObject jsonBonusModes = new JSONObject(JSONObject.Type.ARRAY);
    
	            for (int i = 0; i < BonusModes.Length; i++)
	            {
	                if (BonusModes[i].Weight > 0)
	                {
	                    jsonBonusModes.Add(BonusModes[i].ToJson());
	                }
	            }	           
	            result.AddField("BonusModes", jsonBonusModes);  
	        }
			
            result.AddField("ProtectiveWallCategory", ProtectiveWallCategory);    
            // The enum is written as its integer value, so the stored number depends on each
            // member's underlying value.
            result.AddField("BrickColor", (int) BrickColor);
		
            // Adds the per-kind fields. A tag with no case adds nothing further.
            switch (Tag)
            {
                case "SimpletonBrickUnit2":
                    result.AddField("HealDelay",	 HealDelay);
                    result.AddField("HealAmount", HealAmount);
                    result.AddField("HealRadius", HealRadius);
                    break;
                    
                case "SimpletonBrickUnit4":
                    result.AddField("MoveTime", MoveTime);
                    result.AddField("MoveSpeed", MoveSpeed);
                    // Path.ToJson is called on the path the constructor copied from the config for
                    // this tag.
                    result.AddField("Path", Path.ToJson());
                    break;
                    
                case "SimpletonBrickUnit5":
                    result.AddField("ArmorShieldRadius", ArmorShieldRadius);
                    result.AddField("ArmorValue", ArmorValue);
                    break;
                    
                case "KingBrick":
                    // Each king array is built in element order and then added after the two
                    // positions.
                    JSONObject jsonKingState = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < KingStates.Length; i++)
                    {
                        jsonKingState.Add(KingStates[i].ToJson());
                    }  
                       
                    JSONObject jsonPath = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < Paths.Length; i++)
                    {
                        jsonPath.Add(Paths[i].ToJson());
                    }
                    
					JSONObject jsonAreas = new JSONObject(JSONObject.Type.ARRAY);
					for (int i = 0; i < Areas.Length; i++)
					{
						jsonAreas.Add(Areas[i].ToJson());
					}

                    result.AddField("KingStates", 		jsonKingState);
                    result.AddField("LeftPosition", 	JsonHelper.ToJson(LeftPosition));
                    result.AddField("RightPosition", 	JsonHelper.ToJson(RightPosition));
                    result.AddField("Paths", 			jsonPath);
					result.AddField("Areas", 			jsonAreas);
	                
                    break;
                case "ShieldBrick":
	                result.AddField("ShieldOrientation", (int) ShieldOrientation);
					break;
            }
            return result;
        }
    }
}
