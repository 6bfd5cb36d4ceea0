/*
 * Moves a level layout between the Unity scene and LevelData. SaveSceneToJson reads the
 * BrickConfig, LevelObjectConfig and WallConfig components under Root/Bricks and Root/Walls into a
 * JSON string. LoadScene does the reverse: it copies a LevelData into the public fields,
 * instantiates level objects, bricks and walls under those same roots, and then hands
 * DecorationType to the DecorationManager. Both methods need Root/Bricks and Root/Walls to exist
 * in the scene. The static guideline helpers add hidden, inactive cube bars to loaded objects, and
 * ShowGuidelines and HideGuidelines later switch these on and off by name.
 */
using System;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using Welvalin.Utils;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [Serializable]
    public class LevelConfig : MonoBehaviour
    {
        /// <summary>
        /// These public fields are filled by Init for LoadScene to build from, and Unity serializes
        /// them with the component.
        /// </summary>
        public DecorationType DecorationType;
        public BrickData[] Bricks;
        public LevelObjectData[] LevelObjects;
        public WallData[] Walls;

        /// <summary>
        /// Copies the four level fields from levelData. The arrays are assigned by reference, not
        /// copied element by element.
        /// </summary>
        void Init(LevelData levelData)
        {
            DecorationType = levelData.DecorationType;
            Bricks = levelData.Bricks;
            LevelObjects = levelData.LevelObjects;
            Walls = levelData.Walls;
        }

        /// <summary>
        /// Builds a JSON object with three arrays: Bricks, LevelObjects and Walls. Each array is
        /// filled by wrapping every matching component in its data type and calling ToJson. Only
        /// the live scene is read, not the fields set by Init.
        /// </summary>
        public string SaveSceneToJson()
        {
            var bricksDataArray =
                new JSONObject(JSONObject.Type.ARRAY);
            foreach (BrickConfig brickConfig in GameObject.Find("Root/Bricks").GetComponentsInChildren<BrickConfig>())
            {
                bricksDataArray.Add(new BrickData(brickConfig).ToJson());
            }

            var levelObjectsDataArray =
                new JSONObject(JSONObject.Type.ARRAY);
            // Level objects are searched under Root/Bricks as well, because LoadScene parents them
            // there.
            foreach (LevelObjectConfig levelObjectConfig in GameObject.Find("Root/Bricks").GetComponentsInChildren<LevelObjectConfig>())
            {
                levelObjectsDataArray.Add(new LevelObjectData(levelObjectConfig).ToJson());
            }

            var wallsDataArray =
                new JSONObject(JSONObject.Type.ARRAY);
            foreach (WallConfig wallConfig in GameObject.Find("Root/Walls").GetComponentsInChildren<WallConfig>())
            {
                wallsDataArray.Add(new WallData(wallConfig).ToJson());
            }

            var json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("Bricks", bricksDataArray);
            json.AddField("LevelObjects", levelObjectsDataArray);
            json.AddField("Walls", wallsDataArray);

            return json.ToString();
        }

        /// <summary>
        /// Pass hideChildren as true for editing: children are hidden from the Hierarchy, and each
        /// brick and level object gets a pair of guidelines. Awake passes false. Level objects are
        /// built first, then bricks, then walls, and decoration comes last.
        /// </summary>
        public void LoadScene(LevelData levelData, bool hideChildren = true)
        {
            Init(levelData);

            GameObject brickCollection = GameObject.Find("Root/Bricks").gameObject;
            GameObject wallCollection = GameObject.Find("Root/Walls").gameObject;
            var prefabFactory = FindObjectOfType<PrefabFactory>();
            var zeroVector = Vector3.zero;
            var oneVector = Vector3.one;

            foreach (var levelObjectData in LevelObjects)
            {
                var levelObj = prefabFactory.InstantiateLevelObject(levelObjectData.Tag);
                // The parent is set before localPosition and localEulerAngles, so the saved values
                // apply relative to Root/Bricks.
                levelObj.transform.parent = brickCollection.transform;
                levelObj.transform.localPosition = levelObjectData.Position;
                levelObj.transform.localEulerAngles = levelObjectData.Rotation;
                levelObj.Populate(levelObjectData);
                levelObj.gameObject.SetActive(true);

                if (hideChildren)
                {
                    foreach (Transform child in levelObj.transform)
                    {
                        child.hideFlags = HideFlags.HideInHierarchy;
                    }

                    AddHorizontalGuidelineToGameObject(levelObj.gameObject);
                    AddVerticalGuidelineToGameObject(levelObj.gameObject);
                }
            }
            foreach (BrickData brickData in this.Bricks)
            {
                var newBrick = prefabFactory.InstantiateBrick(brickData.Tag);
                newBrick.transform.parent = brickCollection.transform;
                newBrick.transform.localPosition = brickData.Position;
                newBrick.IsHiddenBrick = brickData.IsHiddenBrick;
                newBrick.Populate(brickData);
                newBrick.gameObject.SetActive(true);

                // A KingBrick carries extra data (states, left and right positions, jump paths and
                // fog areas), which is copied straight onto its sub-components here.
                if (brickData.Tag == "KingBrick")
                {
                    KingBrick kingBrick = newBrick.GetComponent<KingBrick>();
                    kingBrick.Config.KingStates = brickData.KingStates;
                    kingBrick.LeftPosition = brickData.LeftPosition;
                    kingBrick.RightPosition = brickData.RightPosition;
                    kingBrick.KingJumpBehaviour.Paths = brickData.Paths;
                    kingBrick.FogSkill.Areas = brickData.Areas;
                }

                // King bricks keep their children visible and get no guidelines.
                if (hideChildren && brickData.Tag != "KingBrick")
                {
                    foreach (Transform child in newBrick.transform)
                    {
                        child.hideFlags = HideFlags.HideInHierarchy;
                    }

                    AddHorizontalGuidelineToGameObject(newBrick.gameObject);
                    AddVerticalGuidelineToGameObject(newBrick.gameObject);
                }
            }

            foreach (WallData wallData in Walls)
            {
                // Each wall is built from the ProtectiveWall prefab loaded from Resources.
                var newWall = Instantiate(Resources.Load("Level/Bricks/Prefabs/Walls/ProtectiveWall") as GameObject);
                if (newWall == null)
                {
                    Debug.Log("!!!! ProtectiveWall not instantiated");
                    continue;
                }
                
                newWall.transform.parent = wallCollection.transform;
                // The wall's local transform is reset to identity, so placement comes only from
                // each section's saved position.
                newWall.transform.localPosition = zeroVector;
                newWall.transform.localEulerAngles = zeroVector;
                newWall.transform.localScale = oneVector;

                if (hideChildren)
                {
                    // In edit mode only the ProtectiveWall component is hidden from the Inspector;
                    // the wall object itself stays visible.
                    newWall.GetComponent<ProtectiveWall>().hideFlags = HideFlags.HideInInspector;
                }

                foreach (SectionData section in wallData.Sections)
                {
                    // Section prefabs are looked up by tag in the same folder, so a tag X loads
                    // Level/Bricks/Prefabs/Walls/X. A missing prefab is logged and only that
                    // section is skipped; the rest of the wall is still built.
                    var sectionPrefab = Resources.Load("Level/Bricks/Prefabs/Walls/" + section.Tag) as GameObject;
                    var newSection = sectionPrefab != null ? Instantiate(sectionPrefab) : null;
                    if (newSection == null)
                    {
                        Debug.Log("!!!! newSection not instantiated: " + section.Tag);
                        continue;
                    }
                    
                    newSection.transform.parent = newWall.transform;
                    newSection.transform.localPosition = section.Position;

                    if (hideChildren)
                    {
                        foreach (Transform child in newSection.transform)
                        {
                            child.hideFlags = HideFlags.HideInHierarchy;
                        }
                    }
                }

                // Populate runs after the sections are attached and sets the wall's category from
                // the saved string.
                newWall.GetComponent<WallConfig>().Populate(wallData);
                newWall.gameObject.SetActive(true);
            }
            
            // Decoration is set up last, from the DecorationType that Init copied. A
            // DecorationManager must exist in the scene.
            FindObjectOfType<DecorationManager>().Init(DecorationType);
        }
        
        /// <summary>
        /// Builds the level on its own only when the empty scene is loaded. It fetches the current
        /// level's data and loads it with hideChildren false, so no children are hidden and no
        /// guidelines are added.
        /// </summary>
        void Awake()
        {
            if (!Game.SceneManager.IsEmptySceneLoaded())
            {
                return;
            }
            
            LevelData levelData = LevelSettingsController.Load(Game.SceneManager.CurrentLevelId);

            LoadScene(levelData, false);
        }

        /// <summary>
        /// Adds a thin cube child centred on go, 30 units long and turned 90 degrees about Y so
        /// that it lies along X. Its collider is removed so it takes no part in physics. It starts
        /// hidden in the Hierarchy and inactive until ShowGuidelines runs.
        /// </summary>
        public static void AddHorizontalGuidelineToGameObject(GameObject go)
        {
            GameObject guideline = GameObject.CreatePrimitive(PrimitiveType.Cube);
            DestroyImmediate(guideline.GetComponent<Collider>()); // Destroy collider
            guideline.name = "HorizontalGuideline";
            guideline.transform.localScale = new Vector3(0.1f, 0.1f, 30f);
            guideline.transform.localEulerAngles = new Vector3(0, 90, 0);
            guideline.hideFlags = HideFlags.HideInHierarchy;
            // localPosition is zeroed after parenting because assigning parent keeps the object's
            // old world position.
            guideline.transform.parent = go.transform;
            guideline.transform.localPosition = Vector3.zero;
            guideline.gameObject.SetActive(false);
        }

        /// <summary>
        /// Works like the horizontal guideline but with no rotation, so the 30-unit bar runs along
        /// Z.
        /// </summary>
        public static void AddVerticalGuidelineToGameObject(GameObject go)
        {
            GameObject guideline = GameObject.CreatePrimitive(PrimitiveType.Cube);
            DestroyImmediate(guideline.GetComponent<Collider>()); // Destroy collider
            guideline.name = "VerticalGuideline";
            guideline.transform.localScale = new Vector3(0.1f, 0.1f, 30f);
            guideline.transform.localEulerAngles = new Vector3(0, 0, 0);
            guideline.hideFlags = HideFlags.HideInHierarchy;
            guideline.transform.parent = go.transform;
            guideline.transform.localPosition = Vector3.zero;
            guideline.gameObject.SetActive(false);
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects. That is enough here, because only active
        /// guidelines need switching off.
        /// </summary>
        public void HideGuidelines()
        {
            var guidelines = FindObjectsOfType<GameObject>()
                .Where(obj => obj.name == "HorizontalGuideline" || obj.name == "VerticalGuideline");
            foreach (var guideline in guidelines)
            {
                guideline.SetActive(false);
            }
        }

        /// <summary>
        /// Guidelines start inactive and FindObjectsOfType skips inactive objects, so
        /// Resources.FindObjectsOfTypeAll is used instead. The scene.IsValid filter drops prefab
        /// and other asset objects that are not in any scene.
        /// </summary>
        public void ShowGuidelines()
        {
            var guidelines = Resources.FindObjectsOfTypeAll<GameObject>()
                .Where(obj => obj.scene.IsValid())
                .Where(obj => obj.name == "HorizontalGuideline" || obj.name == "VerticalGuideline");
            foreach (var guideline in guidelines)
            {
                guideline.SetActive(true);
            }
        }
    }
}
