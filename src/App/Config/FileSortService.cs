/*
 * Holds two small value types used by search ranking. ScoredPath pairs a result path with its
 * score and can reduce a list to a set of distinct paths. TokenizedPath turns each raw query
 * string into lowercase search words after stripping ext: prefixes, and BuildAll keeps only
 * queries that yield at least one word.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace App.Config
{
    internal sealed class ScoredPath
    {
        internal readonly string Path;
        internal readonly int Score;

        internal ScoredPath(string path, int score)
        {
            Path = path ?? string.Empty;
            Score = score;
        }

        /// <summary>
        /// Builds an ordinal set, so paths differing only in case stay separate; null entries and
        /// empty paths are skipped, and a null list gives an empty set.
        /// </summary>
        internal static HashSet<string> ToPathSet(List<ScoredPath> results)
        {
            var paths = new HashSet<string>(StringComparer.Ordinal);
            if (results == null)
            {
                return paths;
            }

            for (int i = 0; i < results.Count; i++)
            {
                ScoredPath result = results[i];
                if (result != null && !string.IsNullOrEmpty(result.Path))
                {
                    paths.Add(result.Path);
                }
            }

            return paths;
        }
    }

    internal sealed class TokenizedPath
    {
        internal readonly string Path;
        internal readonly List<string> Tokens;

        private TokenizedPath(string raw, List<string> tokens)
        {
            // Path keeps the raw query text, ext: prefixes included; only Tokens feed the scoring.
            Path = raw ?? string.Empty;
            Tokens = tokens ?? new List<string>();
        }

        internal static List<TokenizedPath> BuildAll(List<string> tokens)
        {
            var queries = new List<TokenizedPath>();
            if (tokens == null)
            {
                return queries;
            }

            for (int i = 0; i < tokens.Count; i++)
            {
                var q = Parse(tokens[i]);
                if (q.Tokens.Count > 0)
                {
                    queries.Add(q);
                }
            }

            return queries;
        }

        private static TokenizedPath Parse(string raw)
        {
            string extensionPattern = StripFilterPrefixes(raw);
            return new TokenizedPath(raw, WordSplitter.SplitWords(extensionPattern));
        }

        /// <summary>
        /// Splits on spaces, strips a case-insensitive ext: prefix from each part and rejoins the
        /// parts with single spaces, so "ext:png hero" becomes "png hero" and a lone "ext:"
        /// disappears. The extension word then scores like any other query word.
        /// </summary>
        private static string StripFilterPrefixes(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return string.Empty;
            }

            string[] parts = raw.Split(
                new[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);
            var sb = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (string.IsNullOrEmpty(part))
                {
                    continue;
                }

                if (part.StartsWith("ext:", StringComparison.OrdinalIgnoreCase))
                {
                    part = part.Substring("ext:".Length).Trim();
                }

                if (string.IsNullOrEmpty(part))
                {
                    continue;
                }

                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }

                sb.Append(part);
            }

            return sb.ToString();
        }
    }
}
