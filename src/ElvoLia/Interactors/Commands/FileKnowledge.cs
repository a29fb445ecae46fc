using System;
using App.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Interactors.Commands
{
    /// <summary>
    /// Record of one project file or folder, the file twin of ObjectKnowledge. Each field carries
    /// whether it was asked for; a field left off is printed nowhere.
    /// </summary>
    [Serializable]
    internal class FileKnowledge
    {
        [JsonProperty("Id_FK")]
        [SerializeField] internal StringC Id;

        [JsonProperty("Name_FK")]
        [SerializeField] internal StringC Name;

        [JsonProperty("ParentId_FK")]
        [SerializeField] internal StringC ParentId;

        [JsonProperty("Path_FK")]
        [SerializeField] internal StringC Path;

        [JsonProperty("Kind_FK")]
        [SerializeField] internal IntValue Kind;

        [JsonProperty("SizeBytes_FK")]
        [SerializeField] internal LongC SizeBytes;

        [JsonProperty("LineCount_FK")]
        [SerializeField] internal IntValue LineCount;

        internal FileKnowledge()
        {
            NormalizeInbound();
        }

        internal FileKnowledge(FileKnowledge other)
        {
            if (other != null)
            {
                Id = other.Id == null ? null : new StringC(other.Id);
                Name = other.Name == null ? null : new StringC(other.Name);
                ParentId = other.ParentId == null ? null : new StringC(other.ParentId);
                Path = other.Path == null ? null : new StringC(other.Path);
                Kind = other.Kind == null ? null : new IntValue(other.Kind);
                SizeBytes = other.SizeBytes == null ? null : new LongC(other.SizeBytes);
                LineCount = other.LineCount == null ? null : new IntValue(other.LineCount);
            }

            NormalizeInbound();
        }

        [JsonConstructor]
        internal FileKnowledge(
            [JsonProperty("Id_FK")] StringC id,
            [JsonProperty("Name_FK")] StringC name,
            [JsonProperty("ParentId_FK")] StringC parentId,
            [JsonProperty("Path_FK")] StringC path,
            [JsonProperty("Kind_FK")] IntValue kind,
            [JsonProperty("SizeBytes_FK")] LongC sizeBytes,
            [JsonProperty("LineCount_FK")] IntValue lineCount)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            Path = path;
            Kind = kind;
            SizeBytes = sizeBytes;
            LineCount = lineCount;
            NormalizeInbound();
        }

        /// <summary>
        /// Fills null fields with switched-off empty values.
        /// </summary>
        internal void NormalizeInbound()
        {
            Id ??= new StringC(false, string.Empty);
            Name ??= new StringC(false, string.Empty);
            ParentId ??= new StringC(false, string.Empty);
            Path ??= new StringC(false, string.Empty);
            Kind ??= new IntValue(false, 0);
            SizeBytes ??= new LongC(false, 0L);
            LineCount ??= new IntValue(false, 0);
            Id.Value = ArgumentNormalizer.OrEmpty(Id.Value);
            Name.Value = ArgumentNormalizer.OrEmpty(Name.Value);
        }

        /// <summary>
        /// Fields set only on the incoming record are adopted; differing values are reported.
        /// </summary>
        internal ChangeReport Merge(FileKnowledge other, ChangeReport report = null)
        {
            NormalizeInbound();
            report ??= new ChangeReport();
            report.EnsureMessages();
            if (other == null)
            {
                return report;
            }
            other.NormalizeInbound();

            string path = "File " + (!string.IsNullOrEmpty(Id.Value) ? Id.Value : other.Id.Value);
            ChangeComparer.CompareString(Id, other.Id, path + ".Id", report);
            ChangeComparer.CompareString(Name, other.Name, path + ".Name", report);
            ChangeComparer.CompareString(ParentId, other.ParentId, path + ".ParentId", report);
            ChangeComparer.CompareString(Path, other.Path, path + ".Path", report);
            ChangeComparer.CompareInt(Kind, other.Kind, path + ".Kind", report);
            ChangeComparer.CompareLong(SizeBytes, other.SizeBytes, path + ".SizeBytes", report);
            ChangeComparer.CompareInt(LineCount, other.LineCount, path + ".LineCount", report);
            return report;
        }
    }
}
