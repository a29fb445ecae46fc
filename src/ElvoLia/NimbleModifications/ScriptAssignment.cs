/*
 * Tracks one script assignment on a source object. Apply runs a ScriptModification found by id on
 * the owner ticket and records whether it created the script file or changed an existing one,
 * keeping the earlier text as BackupCode. Revert adds or removes a component named by Name and
 * records success in ThisAppliedEnsurationChange. Execute then undoes whatever the flags record:
 * it removes that component, deletes a created file or hands BackupCode back to the registry. All
 * flags and the backup are serialized, so this state survives a JSON round trip.
 */
namespace ElvoLia.NimbleModifications;

using System;
using global::App.AssetPaths;
using global::Localization;
using AnimatorExport;
using App.Config;
using Execution;
using Newtonsoft.Json;
using UnityEngine;
using Logger = global::TicketProcessing.Logger;

[Serializable]
internal class ScriptAssignment : IModificationHandler
{
    /// <summary>
    /// The non-JSON constructors pass Name through AssetPathManager.AddExtension. The JSON and copy
    /// constructors take it as stored.
    /// </summary>
    [JsonProperty("Name_SA")] [SerializeField]
    internal string Name;

    [JsonProperty("EnsureComponentExists_SA")] [SerializeField]
    internal bool EnsureComponentExists;

    [JsonProperty("ScriptModificationId_SA")] [SerializeField]
    internal string ScriptModificationId;

    /// <summary>
    /// Apply sets ThisCreatedScript and ThisModifiedCode, and Execute clears them. Apply records a
    /// backup only when ThisCreatedScript is false, so a script this handler created is deleted
    /// rather than restored.
    /// </summary>
    [JsonProperty("ThisCreatedScript_SA")] [SerializeField]
    internal bool ThisCreatedScript;

    [JsonProperty("ThisModifiedCode_SA")] [SerializeField]
    internal bool ThisModifiedCode;

    [JsonProperty("ThisAppliedEnsurationChange_SA")] [SerializeField]
    internal bool ThisAppliedEnsurationChange;

    [JsonProperty("BackupCode_SA")] [SerializeField]
    internal string BackupCode;

    /// <summary>
    /// The relative path the file had when Apply ran. When it is set, file checks, deletion and
    /// restore use the path-aware registry calls; otherwise they use the name-only ones.
    /// </summary>
    [JsonProperty("AppliedLocalPath_SA")] [SerializeField]
    internal string? AppliedLocalPath;

    internal ScriptAssignment(string name, bool ensureComponentExists, string? scriptModificationId, string? appliedLocalPath = null)
    {
        this.Name = AssetPathManager.AddExtension(name);
        this.EnsureComponentExists = ensureComponentExists;
        this.ScriptModificationId = scriptModificationId;
        this.ThisCreatedScript = false;
        this.ThisModifiedCode = false;
        this.ThisAppliedEnsurationChange = false;
        this.BackupCode = string.Empty;
        this.AppliedLocalPath = appliedLocalPath;
    }

    internal ScriptAssignment(ScriptModification? scriptModification, bool ensureComponentExists)
    {
        Name = AssetPathManager.AddExtension(scriptModification?.ScriptName);
        this.EnsureComponentExists = ensureComponentExists;
        this.ScriptModificationId = scriptModification?.ScriptModificationId;
        this.ThisCreatedScript = false;
        this.ThisModifiedCode = false;
        this.ThisAppliedEnsurationChange = false;
        this.BackupCode = string.Empty;
        this.AppliedLocalPath = scriptModification?.NewScriptData?.LocalPath;
    }

    internal ScriptAssignment(ScriptAssignment other)
    {
        this.Name = other.Name;
        this.EnsureComponentExists = other.EnsureComponentExists;
        this.ScriptModificationId = other.ScriptModificationId;
        this.ThisCreatedScript = other.ThisCreatedScript;
        this.ThisModifiedCode = other.ThisModifiedCode;
        this.ThisAppliedEnsurationChange = other.ThisAppliedEnsurationChange;
        this.BackupCode = other.BackupCode;
        this.AppliedLocalPath = other.AppliedLocalPath;
    }

    [JsonConstructor]
    internal ScriptAssignment([JsonProperty("Name_SA")] string name,
        [JsonProperty("EnsureComponentExists_SA")] bool ensureComponentExists,
        [JsonProperty("ScriptModificationId_SA")] string? scriptModificationId,
        [JsonProperty("ThisCreatedScript_SA")] bool thisCreatedScript,
        [JsonProperty("ThisModifiedCode_SA")] bool thisModifiedCode,
        [JsonProperty("ThisAppliedEnsurationChange_SA")]
        bool thisAppliedEnsurationChange,
        [JsonProperty("BackupCode_SA")] string backupCode,
        [JsonProperty("AppliedLocalPath_SA")] string? appliedLocalPath)
    {
        this.Name = name;
        this.EnsureComponentExists = ensureComponentExists;
        this.ScriptModificationId = scriptModificationId;
        this.ThisCreatedScript = thisCreatedScript;
        this.ThisModifiedCode = thisModifiedCode;
        this.ThisAppliedEnsurationChange = thisAppliedEnsurationChange;
        this.BackupCode = backupCode;
        this.AppliedLocalPath = appliedLocalPath;
    }

    ModificationResult IModificationHandler.Execute(ExecutionContext context)
    {
        bool result = false;

        // The component is removed only when Revert had added one, meaning EnsureComponentExists
        // was true and the add returned 1. The flag is cleared whether or not the removal
        // succeeds.
        if (ThisAppliedEnsurationChange && context.SourceObject != null && EnsureComponentExists)
        {
            if (ObjectPathAccessor.RemoveComponentByType(Name, context.SourceObject) == 1)
            {
                result = true;
            }

            ThisAppliedEnsurationChange = false;
        }

        if (ThisCreatedScript)
        {
            if (!string.IsNullOrEmpty(AppliedLocalPath))
            {
                result = context.Registry.DeleteFileWithMeta(this.Name, AppliedLocalPath);
            }
            else if (context.Registry.DeleteFileAndBackup(Name))
            {
                result = true;
            }

            ThisCreatedScript = false;
            // Clearing ThisModifiedCode here means the backup restore below is skipped for a
            // script this handler created.
            ThisModifiedCode = false;
        }

        if (ThisModifiedCode && !string.IsNullOrEmpty(BackupCode))
        {
            bool restored;
            if (string.IsNullOrEmpty(AppliedLocalPath))
            {
                // A non-empty return from the registry counts as a successful restore. Only then
                // is the backup dropped, so a failed restore keeps BackupCode even though both
                // flags are cleared.
                restored = !string.IsNullOrEmpty(context.Registry.GetSliceText(Name, BackupCode));
            }
            else
            {
                restored = !string.IsNullOrEmpty(context.Registry.GetRelativeFileMapping(Name, AppliedLocalPath, BackupCode));
            }

            ThisModifiedCode = false;
            ThisCreatedScript = false;
            if (restored)
            {
                BackupCode = string.Empty;
                result = true;
            }
        }

        // For example, a created script whose file is deleted gives SCRIPT_MODIFIED. If no flag
        // was set, result stays false and NOTHING_CHANGED is returned.
        return !result ? ModificationResult.NOTHING_CHANGED : ModificationResult.SCRIPT_MODIFIED;
    }

    bool IModificationHandler.CanRevert(ExecutionContext? context)
    {
        if (context == null)
        {
            Logger.LogNote(StringTable.ApplierDataIsNull());
            return false;
        }

        // A modified-code revert is possible when a backup is held and the file still exists. The
        // file is checked by path if one was stored, else by reading its text by name.
        bool isValidLateModRevert = this.ThisModifiedCode && 
                                    (!string.IsNullOrEmpty(AppliedLocalPath)
                                         ? context.Registry.FileExists(Name, AppliedLocalPath)
                                         : !string.IsNullOrEmpty(context.Registry.ReadFileText(Name, null))) &&
                                    !string.IsNullOrEmpty(this.BackupCode);

        if (!isValidLateModRevert)
        {
            // Failing that, a created script can still be reverted by deleting it, as long as its
            // file is present.
            if (ThisCreatedScript)
            {
                return !string.IsNullOrEmpty(AppliedLocalPath)
                    ? context.Registry.FileExists(Name, AppliedLocalPath)
                    : !string.IsNullOrEmpty(context.Registry.ReadFileText(this.Name, null));
            }

            return false;
        }

        return true;
    }

    ModificationResult IModificationHandler.Apply(ExecutionContext context)
    {
        ScriptModification? modification = context.OwnerTicket.FindScriptModification(ScriptModificationId);
        if (modification == null)
        {
            Logger.LogHint(StringTable.ScriptDoesNotExistInModFile());
            return ModificationResult.NOTHING_CHANGED;
        }

        // The path is resolved from the new script data's name when there is one, falling back to
        // Name.
        string? localPath = context.Registry.GetRelativeFilePath(modification.NewScriptData?.ScriptName ?? this.Name,
            modification.NewScriptData?.LocalPath);
        // The current file text is read before modification.Apply so it can serve as BackupCode.
        // With no resolvable path it is null, and a MODIFIED result then stores a null backup,
        // which Execute and CanRevert treat as no backup.
        string? luaCode = string.IsNullOrEmpty(localPath)
            ? null
            : context.Registry.ReadFileTextAt(this.Name, localPath);

        switch (modification.Apply(context.Registry, context.OwnerTicket))
        {
            case ScriptModification.ScriptModificationState.UNMODIFIED:
                return ModificationResult.NOTHING_CHANGED;
            case ScriptModification.ScriptModificationState.MODIFIED:
                AppliedLocalPath = localPath;
                if (!ThisCreatedScript)
                {
                    ThisModifiedCode = true;
                    BackupCode = luaCode;
                }

                return ModificationResult.SCRIPT_MODIFIED;
            case ScriptModification.ScriptModificationState.NEW_SCRIPT:
                AppliedLocalPath = localPath;
                ThisCreatedScript = true;
                return ModificationResult.SCRIPT_MODIFIED;
            default:
                return ModificationResult.NOTHING_CHANGED;
        }
    }

    /// <summary>
    /// Adds the component named Name when EnsureComponentExists is set and removes it otherwise. A
    /// return of 1 is the only outcome treated as a change, and only then is
    /// ThisAppliedEnsurationChange set for Execute to reverse.
    /// </summary>
    ModificationResult IModificationHandler.Revert(ExecutionContext context)
    {
        int result = 0;

        if (EnsureComponentExists)
        {
            result = ObjectPathAccessor.EnsureComponentAtPath(context.OwnerTicket.registry, Name, context.SourceObject);
        }
        else
        {
            result = ObjectPathAccessor.RemoveComponentByType(Name, context.SourceObject);
        }

        this.ThisAppliedEnsurationChange = result == 1;

        if (result != 1)
        {
            return ModificationResult.NOTHING_CHANGED;
        }
        
        return ModificationResult.OBJECT_MODIFIED;
    }

    ModificationResult IModificationHandler.Preview(ExecutionContext context)
        => ModificationResult.NOTHING_CHANGED;

    /// <summary>
    /// Checks only that Name is non-empty. Whether the modification id resolves is checked later,
    /// in Apply.
    /// </summary>
    bool IModificationHandler.CanApply(ExecutionContext context)
        => !string.IsNullOrEmpty(Name);

    public override string ToString()
        => StringTable.AssignmentScriptModString() + this.Name;
}
