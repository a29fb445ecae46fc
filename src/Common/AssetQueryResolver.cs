/*
 * Fills in an asset from a search sent to the ticket's GenerativeService. The asset's query
 * description is sent with a fresh GUID-formatted request id, the first parsed result is taken,
 * and it is merged into the existing asset while holding the shared locker. Fields the caller owns
 * are restored around the merge. One variant handles general assets through SendRequest and
 * MergeFrom, the other handles textures through SendMessage and CopyFrom.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Factories;
using Localization;
using ElvoLia;
using ElvoLia.Assets;
using TicketProcessing;


namespace Common;

internal static class AssetQueryResolver
{
    internal static async Task ResolveAssetQuery(NimbleAsset ass, TicketProcessData data, object locker)
    {
        // Synchronizing first means QueryDescription is read from the registry's current state.
        ass.SyncWithRegistry();

        if (string.IsNullOrWhiteSpace(ass.QueryDescription))
        {
            Logger.LogNote(StringTable.aAU() + ass.Name + StringTable.aAu() + ass.AssetType + StringTable.aAV());
            return;
        }

        var searchText = new LabelInfo(ass.QueryDescription, ass.AssetType, ass.IsCharacter, 1);
        var s = await data.GenerativeService.SendRequest(data.Ticket, searchText,
            string.Format(StringTable.aAv(), Guid.NewGuid()));

        var assets = AssetSearchParser.ParseAssetSearch(s);
        var newAss = assets.FirstOrDefault();
        // With no result, or a result lacking a QueryID, the asset is left untouched.
        if (newAss == null || string.IsNullOrWhiteSpace(newAss.QueryID)) {
            Logger.LogDetail(StringTable.aAW() + ass.Name + StringTable.ck() + ass.AssetType + StringTable.aI());
            return;
        }
        // Name, type and description are captured before MergeFrom can overwrite them. The
        // description is restored inside the lock, the name is always restored, and the type is
        // restored only if the merge left it blank.
        var n = ass.Name;
        var ty = ass.AssetType;
        var desc = ass.QueryDescription;
        lock (locker) {
            ass.MergeFrom(newAss, false);
            ass.QueryDescription = desc;
        }

        ass.Name = n;
        if (string.IsNullOrWhiteSpace(ass.AssetType))
            ass.AssetType = ty;

        ass.SyncWithRegistry();
    }

    internal static async Task ResolveTextureQuery(NimbleTextureAsset ass, TicketProcessData data, object locker)
    {
        ass.RefreshState();

        if (string.IsNullOrWhiteSpace(ass.QueryDescription))
        {
            Logger.LogNote(StringTable.aAw() + ass.Name + StringTable.aAX());
            return;
        }

        var searchType = ass.RequestedTextureSearchType;
        var st = new RevisionedKey(ass.QueryDescription, searchType, 1);
        var s = await data.GenerativeService.SendMessage(data.Ticket, st,
            string.Format(StringTable.aAx(), Guid.NewGuid()));
        
        // After cancellation the response is discarded and the asset is not changed.
        if (data.CancellationToken.IsCancellationRequested) {
            return;
        }

        var assets = AssetSearchParser.ParseTextureSearch(s);
        var newAss = assets.FirstOrDefault();
        if (newAss == null || newAss.Textures == null || newAss.Textures.Count == 0)
        {
            Logger.LogDetail(StringTable.aAY() + ass.Name + StringTable.aAy() + searchType + StringTable.bH());
            return;
        }

        var desc = ass.QueryDescription;
        // Under the lock the texture is copied and its description restored. The requested search
        // type is reapplied and downloads are reset, so later fetches start from the new textures.
        lock (locker) {
            ass.CopyFrom(newAss);
            ass.QueryDescription = desc;
            ass.SetSearchType(searchType);
            ass.ResetDownloads();
        }

        ass.RefreshState();
    }
}
