/*
 * Pairs a name with an Animator and an AnimatorController; the parameterless constructor leaves
 * both references null and takes its name from the string table.
 */
using UnityEditor.Animations;
using UnityEngine;
using Localization;

namespace AnimatorExport
{
    internal class AnimatorBinding
    {
        internal string Name;
        internal Animator? AnimatorRef;
        internal AnimatorController? ControllerAsset;

        internal AnimatorBinding()
        {
            Name = StringTable.o();
            AnimatorRef = null;
            ControllerAsset = null;
        }

        internal AnimatorBinding(string name, Animator animatorRef, AnimatorController controllerAsset)
        {
            Name = name;
            AnimatorRef = animatorRef;
            ControllerAsset = controllerAsset;
        }
    }
}
