using ElvoLia;
using ElvoLia.Indexing;

namespace App.AssetPaths
{
    /// <summary>
    /// One script step read from a builder's code: bind a method, write a whole script, or
    /// change the slices of a slice set.
    /// </summary>
    internal class ScriptActionExe
    {
        internal ScriptActionType ActionType;
        internal SliceSet SliceSet;
        internal ScriptData ScriptData;

        internal ScriptActionExe(ScriptActionType actionType)
        {
            ActionType = actionType;
        }

        /// <summary>
        /// A slice set is applied as a change of the script it was cut from.
        /// </summary>
        internal ScriptActionExe(SliceSet sliceSet)
        {
            ActionType = ScriptActionType.MODIFY;
            SliceSet = sliceSet;
        }
    }

    /// <summary>
    /// A script's instance name and code.
    /// </summary>
    internal class ScriptData
    {
        internal string name;
        internal string code;
    }

    /// <summary>
    /// A tile asked for by a command: its name, sprite, colour and collider type name.
    /// </summary>
    internal class TilemapTileExe
    {
        internal string Name;
        internal string SpriteName;
        internal UnityEngine.Color Color = UnityEngine.Color.white;
        internal string ColliderType;
    }
}
