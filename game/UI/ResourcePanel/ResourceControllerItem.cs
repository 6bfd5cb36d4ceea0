/*
 * Serializable bundle of one resource's UI pieces, meaning its label text, icon transform,
 * animator and button, tied to a shared ResourceType value.
 */
using System;
using Welvalin.Shared.Scripts.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ResourceType = Welvalin.Shared.Scripts.Enums.ResourceType;

namespace Welvalin.UI.ResourcePanel
{
    [Serializable]
    public struct ResourceControllerItem
    {
        public ResourceType ResourceType;
        public TextMeshProUGUI Text;
        public Transform IconTransform;
        public Animator Animator;
        public Button Button;
    }
}
