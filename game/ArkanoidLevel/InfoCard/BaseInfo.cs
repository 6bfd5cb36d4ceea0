/*
 * Serializable data behind an info card: a sprite plus localization keys for its name and
 * description, all read-only to callers. Subclasses supply GetName.
 */
using UnityEngine;

namespace Welvalin.ArkanoidLevel.InfoCard
{
    [System.Serializable]
    public abstract class BaseInfo
    {
        [SerializeField] protected Sprite _image;
        [SerializeField] protected string _nameLocalizationKey;
        [SerializeField] protected string _descriptionLocalizationKey;

        public Sprite Image => _image;
        public string NameLocalizationKey => _nameLocalizationKey;
        public string DescriptionLocalizationKey => _descriptionLocalizationKey;

        public abstract string GetName();
    }
}
