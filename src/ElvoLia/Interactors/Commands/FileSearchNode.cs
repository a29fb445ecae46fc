/*
 * Holds one file or folder entry for the search index: its Id, display Name, parent Id, parent
 * path, own asset path and kind. Both value constructors end in Normalize, which trims the id and
 * name fields, normalizes both paths and maps an undefined kind to Unknown. The parameterless
 * constructor sets empty strings and Unknown without calling Normalize.
 */
using System;
using ElvoLia.Interactors.Commands;

namespace ElvoLia.Interactors.Commands
{
    [Serializable]
    internal sealed class FileSearchNode
    {
        internal string Id;
        internal string Name;
        internal string ParentId;
        internal string ParentAssetPath;
        internal string AssetPath;
        internal FileNodeKind Kind;

        internal FileSearchNode()
        {
            Id = string.Empty;
            Name = string.Empty;
            ParentId = string.Empty;
            ParentAssetPath = string.Empty;
            AssetPath = string.Empty;
            Kind = FileNodeKind.Unknown;
        }

        /// <summary>
        /// Copy constructor used by FileSearchIndex. A null source yields an empty node of kind
        /// Unknown.
        /// </summary>
        internal FileSearchNode(FileSearchNode other)
        {
            if (other == null)
            {
                Id = string.Empty;
                Name = string.Empty;
                ParentId = string.Empty;
                ParentAssetPath = string.Empty;
                AssetPath = string.Empty;
                Kind = FileNodeKind.Unknown;
                return;
            }

            Id = other.Id;
            Name = other.Name;
            ParentId = other.ParentId;
            ParentAssetPath = other.ParentAssetPath;
            AssetPath = other.AssetPath;
            Kind = other.Kind;

            Normalize();
        }

        /// <summary>
        /// parentAssetPath defaults to null, which Normalize turns into an empty string.
        /// </summary>
        internal FileSearchNode(string id, string name, string parentId, string assetPath, FileNodeKind kind, string parentAssetPath = null)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            ParentAssetPath = parentAssetPath;
            AssetPath = assetPath;
            Kind = kind;

            Normalize();
        }

        internal void Normalize()
        {
            Id = App.Config.ArgumentNormalizer.TrimOrEmpty(Id);
            Name = App.Config.ArgumentNormalizer.TrimOrEmpty(Name);
            ParentId = App.Config.ArgumentNormalizer.TrimOrEmpty(ParentId);
            ParentAssetPath = App.Config.FilePathNormalizer.NormalizePath(ParentAssetPath);
            AssetPath = App.Config.FilePathNormalizer.NormalizePath(AssetPath);
            // Catches a Kind value outside the declared members, such as one cast from an
            // arbitrary integer.
            if (!Enum.IsDefined(typeof(FileNodeKind), Kind))
            {
                Kind = FileNodeKind.Unknown;
            }
        }
    }
}
