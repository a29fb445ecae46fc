/*
 * Carries a batch of assets through three phases: parallel ImportAsync for assets needing
 * download, then parallel FetchRawDataAsync for resolvable ones, then a callback passed to
 * UnityThreadContinuation.ProcessAsync that imports every ready asset. The cancellation token is
 * checked before the first phase and after each await, so a cancelled ticket stops between phases.
 * SaveRawAsset writes one asset's raw bytes through AssetFileImporter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Localization;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.WebDataTypes;
using App.AssetPaths;
using TicketProcessing;

namespace Common;

internal static class AssetProcessor {
    internal static Task ProcessAsset(TicketProcessData data, NimbleAsset asset, object locker)
    {
        // A null asset completes immediately instead of being wrapped into a one-element batch.
        if (asset == null)
            return Task.CompletedTask;
        return ProcessAssets(data, new NimbleAsset[] { asset }, locker);
    }

    internal static async Task ProcessAssets(TicketProcessData data, IReadOnlyList<NimbleAsset> assets, object locker)
    {
        if (data.CancellationToken.IsCancellationRequested)
            return;

        var assetTasks = new List<Task>();

        foreach (var ass in assets)
        {
            if (!ass.NeedsDownload()) continue;
            assetTasks.Add(ass.ImportAsync(data, locker));
        }

        // Task.WhenAll rethrows if any import faults, so the later phases do not run for the
        // batch.
        if (assetTasks.Count > 0)
            await Task.WhenAll(assetTasks);

        if (data.CancellationToken.IsCancellationRequested)
            return;

        var textureTasks = new List<Task>();

        foreach (var ass in assets)
        {
            if (!ass.IsResolvable()) continue;
            // The fetch task is stored on the asset itself as well as awaited here.
            ass.DownloadTask = ass.FetchRawDataAsync(data, locker);
            textureTasks.Add(ass.DownloadTask);
        }

        if (textureTasks.Count > 0)
            await Task.WhenAll(textureTasks);

        if (data.CancellationToken.IsCancellationRequested)
            return;
        await UnityThreadContinuation.ProcessAsync(Task.CompletedTask, data, (b) => {
            foreach (var ass in assets)
            {
                // Assets not ready are logged and skipped, so one unready asset does not stop the
                // others from importing.
                if (!ass.IsReadyToImport()) {
                    Logger.LogDetail(StringTable.aAt() + ass.Name + StringTable.aAP());
                    continue;
                }

                ass.ImportToProject(data, locker);
            }
        });
    }

    internal static string SaveRawAsset(AssetPathManager paths, string assName, AssetRawData s)
    {
        // Without bytes nothing is written and an empty path is returned. The asset name is used
        // as the file name, with FileNameHint as the fallback.
        if (!s.HasBytes) {
            Logger.LogDetail(StringTable.Hj() + assName + StringTable.HK() + s.FileType + StringTable.Ci());
            return string.Empty;
        }

        var file = AssetFileImporter.SaveBytesWithHint(paths, s.Bytes, assName, s.FileType, s.FileNameHint);
        // A failed save is only logged; the empty string is still returned to the caller.
        if (string.IsNullOrWhiteSpace(file))
        {
            Logger.LogDetail(StringTable.Hk() + assName + StringTable.HL() + s.FileType + StringTable.gq());
        }

        return file;
    }
}
