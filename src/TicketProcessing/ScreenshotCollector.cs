using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using App.Factories;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEngine;

namespace TicketProcessing
{
    /// <summary>
    /// Screenshots for the evaluation of a ticket whose actions ran: one capture of the objects
    /// the actions target, each image uploaded, and the links of the uploads returned. Anything
    /// that fails leaves its image out, so the evaluation goes on with fewer or no images.
    /// </summary>
    internal static class ScreenshotCollector
    {
        internal static async Task<List<string>> CaptureScreenshots(Ticket ticket, IProcessingClient client, CancellationToken cancellationToken)
        {
            List<string> urls = new List<string>();
            List<GameObject> targets = CollectTargets(ticket);
            if (targets.Count == 0 || client == null)
            {
                return urls;
            }

            if (!ScreenshotCapturer.Capture(targets, new ScreenshotArguments(), ticket.ID, out CaptureResult result, out string error))
            {
                Logger.LogDetail("Evaluation screenshot failed: " + error);
                return urls;
            }

            foreach (ScreenshotResultImage image in result.Images ?? new List<ScreenshotResultImage>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (image == null || string.IsNullOrEmpty(image.ImagePath) || !File.Exists(image.ImagePath))
                {
                    continue;
                }

                try
                {
                    byte[] bytes = File.ReadAllBytes(image.ImagePath);
                    ScreenshotUploadResponsePayload uploaded = await client.UploadScreenshot(ticket, bytes, null, Path.GetFileName(image.ImagePath), cancellationToken);
                    string url = !string.IsNullOrEmpty(uploaded?.SignedUrl) ? uploaded.SignedUrl : uploaded?.Url;
                    if (!string.IsNullOrEmpty(url))
                    {
                        urls.Add(url);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.LogDetail("Evaluation screenshot upload failed: " + ex.Message);
                }
            }

            return urls;
        }

        /// <summary>
        /// The objects the ticket's actions target that still exist in the scene, each once.
        /// </summary>
        private static List<GameObject> CollectTargets(Ticket ticket)
        {
            List<GameObject> targets = new List<GameObject>();
            GameObjectRegistry registry = ticket?.registry?.GameObjectRegistry;
            if (registry == null || ticket.Actions == null)
            {
                return targets;
            }

            foreach (NimbleAction action in ticket.Actions)
            {
                GameObject target = string.IsNullOrEmpty(action?.targetGameObjectId) ? null : registry.FindObjectById(action.targetGameObjectId);
                if (target != null && !targets.Contains(target))
                {
                    targets.Add(target);
                }
            }

            return targets;
        }
    }
}
