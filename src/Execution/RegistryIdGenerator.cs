/*
 * Generates short registry ids: one prefix letter for the id kind followed by RandomCharCount
 * characters drawn at random from an alphabet string, redrawn until the caller's set or list no
 * longer contains the candidate. The file also checks whether a string has the id form, and finds
 * the id at the index of a key or GameObject in a parallel list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization;
using Newtonsoft.Json;
using ElvoLia;
using TicketProcessing;
using UnityEngine;

namespace Execution
{
    internal static class RegistryIdPrefixes
    {
        /// <summary>
        /// Every id is one prefix character plus four random characters, so IdLength is 5.
        /// </summary>
        internal const int RandomCharCount = 4;
        internal const int IdLength = RandomCharCount + 1;

        /// <summary>
        /// Each RegistryIdType maps to its own lowercase letter, and an unmapped kind throws
        /// ArgumentOutOfRangeException; a new kind needs a case here and a letter in IsPrefixChar.
        /// </summary>
        internal static char GetPrefixChar(RegistryIdType kind)
        {
            switch (kind)
            {
                case RegistryIdType.GameObject:
                    return 'o';
                case RegistryIdType.Prefab:
                    return 'p';
                case RegistryIdType.File:
                    return 'f';
                case RegistryIdType.Directory:
                    return 'd';
                case RegistryIdType.ContextGroup:
                    return 'g';
                case RegistryIdType.Screenshot:
                    return 's';
                default:
                    throw new ArgumentOutOfRangeException(StringTable.CF(), kind, null);
            }
        }

        internal static bool IsPrefixChar(char c)
        {
            return c == 'o' || c == 'p' || c == 'f' || c == 'd' || c == 'g' || c == 's';
        }

        /// <summary>
        /// Checks only the length and the first character: a string of at least five characters
        /// starting with a known prefix passes, even if it is longer or contains characters outside
        /// the alphabet.
        /// </summary>
        internal static bool IsValidId(string id)
        {
            if (string.IsNullOrEmpty(id) || id.Length < IdLength)
            {
                return false;
            }

            return IsPrefixChar(id[0]);
        }
    }

    internal static class RegistryIdGenerator
    {
        /// <summary>
        /// The package and prefab names are joined with StringTable.Cf() and passed along as the
        /// source name for a Prefab-kind id.
        /// </summary>
        internal static string GeneratePrefabId(List<string> existing, string packageName, string prefabName)
        {
            string shortCombined = packageName + StringTable.Cf() + prefabName;
            return GenerateUniqueIdFromList(RegistryIdType.Prefab, existing, shortCombined);
        }

        internal static string GenerateUniqueIdFromList(
            RegistryIdType kind,
            List<string> existingUsedIdsList,
            string registrySourceName)
        {
            // Copying into an ordinal HashSet gives constant-time checks on each retry; a null
            // list counts as no ids taken.
            var usedSet = new HashSet<string>(existingUsedIdsList ?? new List<string>(), StringComparer.Ordinal);
            return GenerateRegistryIdFromPredicate(kind, x => usedSet.Contains(x), registrySourceName);
        }

        internal static string GenerateUniqueIdFromSet(
            RegistryIdType kind,
            HashSet<string> usedHashSet,
            string registrySourceName)
        {
            // Uses the caller's set directly, so its own comparer applies and ids added to it
            // later are seen; null counts as no ids taken.
            var usedSet = usedHashSet ?? new HashSet<string>(StringComparer.Ordinal);
            return GenerateRegistryIdFromPredicate(kind, x => usedSet.Contains(x), registrySourceName);
        }

        /// <summary>
        /// Redraws the random part until the predicate reports the id free.
        /// UnityEngine.Random.Range with int arguments excludes its maximum, so each index falls in
        /// [0, alphabetLength). An alphabet of n characters gives n^4 ids per prefix, and the loop
        /// keeps retrying for as long as every candidate it draws is taken.
        /// </summary>
        private static string GenerateRegistryIdFromPredicate(
            RegistryIdType kind,
            Func<string, bool> alreadyTakenIdentifier,
            string registrySourceName)
        {
            string id = string.Empty;

            char leadingToken = RegistryIdPrefixes.GetPrefixChar(kind);
            string alphabet = GlobalState.Text24;
            int alphabetLength = alphabet.Length;
            var scratch = new char[RegistryIdPrefixes.IdLength];
            scratch[0] = leadingToken;

            do
            {
                for (int i = 0; i < RegistryIdPrefixes.RandomCharCount; i++)
                {
                    scratch[i + 1] = alphabet[UnityEngine.Random.Range(0, alphabetLength)];
                }

                id = new string(scratch);
            } while (alreadyTakenIdentifier(id));

            return id;
        }

        /// <summary>
        /// Parallel-list lookup: the first index where assocContainer holds the key selects the id
        /// at the same index in idContainer. A missing key returns an empty string, and idContainer
        /// must be at least as long as assocContainer.
        /// </summary>
        internal static string FindValueByKey(List<string> idContainer, List<string> assocContainer, string assocIdentity)
        {
            int assocIndex = assocContainer.IndexOf(assocIdentity);
            if (assocIndex >= 0)
            {
                return idContainer[assocIndex];
            }
            return string.Empty;
        }

        /// <summary>
        /// Same lookup keyed by GameObject, using the list's equality to find the first matching
        /// index.
        /// </summary>
        internal static string FindValueByObject(List<string> idContainer, List<GameObject> assocContainer, GameObject assocIdentity)
        {
            int assocIndex = assocContainer.IndexOf(assocIdentity);
            if (assocIndex >= 0)
            {
                return idContainer[assocIndex];
            }
            return string.Empty;
        }

        internal static bool IsValidIdString(string id)
        {
            return RegistryIdPrefixes.IsValidId(id);
        }
    }
}
