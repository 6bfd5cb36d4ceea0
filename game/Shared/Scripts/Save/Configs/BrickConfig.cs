/*
 * Holds per-brick settings as a component. Populate copies a level's BrickData into public fields
 * (health, wall, color, healing, movement, armor and bonus weights), then recolors every
 * ColoredSkin child. SelectRandomBonusMode makes a weighted random choice over BonusModes for
 * bonus drops. ChangeColor recolors at runtime and plays a sound. BrickBonusMode pairs a mode with
 * its weight and writes both to JSON, and BrickResourceDropConfig holds the type and count of a
 * resource drop.
 */
using Welvalin.Bricks;
using Welvalin.Bricks.Enums;
using Welvalin.Enums;
using Welvalin.Shared.Scripts.Save.Base;
using Welvalin.Shared.Scripts.Save.JsonStructures.Level;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using System.Linq;
using FMODUnity;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Configs
{
    [System.Serializable]
    public class BrickBonusMode
    {
        public BonusMode BonusMode;
        public int Weight;

        public JSONObject ToJson()
        {
            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            // The mode is written as its integer value, so saved JSON depends on the enum's
            // numbering.
            json.AddField("BonusMode", (int)BonusMode);
            json.AddField("Weight", Weight);
            return json;
        }
    }

    public class BrickResourceDropConfig
    {
        public Welvalin.Shared.Scripts.Enums.ResourceType Type;
        public int Count;
    }

    [System.Serializable]
    [ExecuteInEditMode]
    public class BrickConfig : BaseSaveableObject
    {
        public BrickResourceDropConfig BrickResourceDropConfig;
        public bool IsHiddenBrick;
        public int Health;
        public ProtectiveWallCategory ProtectiveWallCategory;
        public bool CanDropBonus;
        public bool CanDropResource;
        public BrickColorName BrickColor;
        public float HealDelay;
        public int HealAmount;
        public float HealRadius;
        public float MoveTime;
        public float MoveSpeed;
        [SerializeField] private Path _path;
        public float ArmorShieldRadius;
        public int ArmorValue;
        public ShieldOrientation ShieldOrientation;

        public Path Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// Lists each mode with weight 0; Populate only overwrites weights of modes found here, so
        /// a mode in the data but absent from this array is ignored.
        /// </summary>
        public BrickBonusMode[] BonusModes =
        {
            new BrickBonusMode() { BonusMode = BonusMode.BigBall, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.SlowBall, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.ExtraBalls, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.StickyPaddle, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.ShootingPaddle, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.SmallBall, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.QuickBall, Weight = 0 },
            new BrickBonusMode() { BonusMode = BonusMode.SlickPaddle, Weight = 0 },
        };

        private ColoredSkin[] _coloredSkins;

        private BrickColorName _oldColor;
        private const string ChangeColorSoundEffect = "event:/Bricks/brick_appear";

        public virtual void Populate(BrickData data)
        {
            Health = data.Health;
            ProtectiveWallCategory = ProtectiveWall.StringToCategory(data.ProtectiveWallCategory);
            BrickColor = data.BrickColor;

            // A positive drop chance turns dropping on even when the data flag is false.
            CanDropBonus = data.CanDropBonus || data.BonusDropChance > 0;
            CanDropResource = data.CanDropResource || data.ResourceDropChance > 0;

            // Weights are copied only when bonus dropping is on; otherwise the current weights
            // stay as they are.
            if (data.BonusModes!=null && CanDropBonus)
            {
                // Matching is by mode, so if the data lists a mode twice the later entry's weight
                // wins.
                for (int i = 0; i < data.BonusModes.Length; i++)
                {
                    for (int k = 0; k < BonusModes.Length; k++)
                    {
                        if (data.BonusModes[i].BonusMode == BonusModes[k].BonusMode)
                        {
                            BonusModes[k].Weight = data.BonusModes[i].Weight;
                        }
                    }
                }
            }

            HealDelay = data.HealDelay;
            HealAmount = data.HealAmount;
            HealRadius = data.HealRadius;

            MoveTime = data.MoveTime;
            MoveSpeed = data.MoveSpeed;
            Path = data.Path;

            ArmorShieldRadius = data.ArmorShieldRadius;
            ArmorValue = data.ArmorValue;
            ShieldOrientation = data.ShieldOrientation;

            UpdateMaterialsColor();
        }

        public BonusMode SelectRandomBonusMode(Brick brick)
        {
            if (BonusModes.Length == 0)
            {
                return BonusMode.BigBall;
            }

            // Integer Random.Range excludes its max, so index lies in [0, total) and the walk
            // subtracts weights until one exceeds it. E.g. SlowBall 2 and ExtraBalls 3 with the
            // rest 0 give a total of 5; index 3 skips BigBall (0) and SlowBall (3 to 1), then 1 <
            // 3 picks ExtraBalls. With all weights 0, Range returns 0, no mode matches, and
            // BigBall is returned below.
            int index = Random.Range(0, GetTotalBonusWeights());
            foreach (var mode in BonusModes)
            {
                if (index < mode.Weight)
                {
                    return mode.BonusMode;
                }

                index -= mode.Weight;
            }

            return BonusMode.BigBall;
        }

        public bool HasProtectiveWall()
        {
            return ProtectiveWallCategory != ProtectiveWallCategory.None;
        }

        /// <summary>
        /// Looked up once and cached, inactive children included; skins added later are not picked
        /// up.
        /// </summary>
        private System.Collections.Generic.IEnumerable<ColoredSkin> ColoredSkins =>
            _coloredSkins ?? (_coloredSkins = GetComponentsInChildren<ColoredSkin>(true));

        private void UpdateMaterialsColor()
        {
            foreach (var skin in ColoredSkins)
            {
                skin.SetColor(BrickColor);
            }

            _oldColor = BrickColor;
        }

        private int GetTotalBonusWeights()
        {
            return BonusModes.Sum(mode => mode.Weight);
        }

        public void ChangeColor(BrickColorName color)
        {
            BrickColor = color;
            UpdateMaterialsColor();
            // The sound plays only on ChangeColor, not when Populate sets the color.
            RuntimeManager.PlayOneShot(ChangeColorSoundEffect);
        }
    }
}
