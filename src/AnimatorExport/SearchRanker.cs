/*
 * Ranks search results against the query strings by scoring each node's name words, path words and
 * extension aliases, keeping only nodes that reach a minimum score. BuildScoredPaths deduplicates
 * nodes by path, scores each node as the best of its queries, and sorts best first, while
 * CollectMatches reduces that list to a path set. A query's score is the sum of its matched words'
 * scores plus bonuses for how many of its words matched. Each word scores the best of exact,
 * prefix, substring or one-edit fuzzy matches. If no query yields any words, every distinct path
 * passes with score zero in input order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Config;
using Localization;
using ElvoLia.Interactors.Commands;

namespace AnimatorExport
{
    internal sealed class SearchRanker : ISearchCollector
    {
        /// <summary>
        /// Worked thresholds: one word matching a name word exactly gives 40 + 30 breadth = 70; a
        /// two-word query with one fuzzy hit gives 22 + 30*1/2 = 37 and passes; a three-word query
        /// with one fuzzy hit gives 22 + 10 = 32 and is dropped.
        /// </summary>
        private const int MinimumScore = 35;
        /// <summary>
        /// Some of these constants also serve as formula terms in ScoreQuery: PrefixNameScore is
        /// the breadth factor, ContainsPathScore is the multi-word bonus, and FuzzyNameScore is the
        /// minimum best-word score.
        /// </summary>
        private const int ExactNameScore = 40;
        private const int PrefixNameScore = 30;
        private const int ContainsNameScore = 20;
        private const int ExactExtensionScore = 24;
        private const int PrefixExtensionScore = 18;
        private const int ExactPathScore = 18;
        private const int PrefixPathScore = 12;
        private const int ContainsPathScore = 8;
        private const int FuzzyNameScore = 22;

        internal static readonly SearchRanker Instance = new SearchRanker();

        private SearchRanker()
        {
        }

        /// <summary>
        /// The returned set loses the ranking order; callers that need order or scores use
        /// BuildScoredPaths.
        /// </summary>
        public HashSet<string> CollectMatches(
            FileSearchIndex state,
            List<FileSearchNode> results,
            List<string> tokens)
        {
            var scored = BuildScoredPaths(state, results, tokens);
            return ScoredPath.ToPathSet(scored);
        }

        internal List<ScoredPath> BuildScoredPaths(
            FileSearchIndex state,
            List<FileSearchNode> results,
            List<string> tokens)
        {
            var scored = new List<ScoredPath>();
            if (results == null || results.Count == 0)
            {
                return scored;
            }

            // Each raw query string becomes one tokenized query, and strings that split into no
            // words are dropped, so hasScoreableQuery is false only when every string produced
            // nothing.
            List<TokenizedPath> queries = TokenizedPath.BuildAll(tokens);
            bool hasScoreableQuery = queries.Count > 0;
            // Ordinal deduplication by path: the first node with a path wins, and later nodes with
            // the same path are skipped even if they would score higher.
            var seen = new HashSet<string>(StringComparer.Ordinal);

            for (int i = 0; i < results.Count; i++)
            {
                FileSearchNode node = results[i];
                if (node == null)
                {
                    continue;
                }

                string path = GetPath(node);
                if (string.IsNullOrEmpty(path) || !seen.Add(path))
                {
                    continue;
                }

                // With nothing to score, ranking is skipped entirely and the list keeps the input
                // order.
                if (!hasScoreableQuery)
                {
                    scored.Add(new ScoredPath(path, 0));
                    continue;
                }

                int score = ScoreNode(node, queries);
                if (score >= MinimumScore)
                {
                    scored.Add(new ScoredPath(path, score));
                }
            }

            if (hasScoreableQuery)
            {
                // List.Sort is not stable, so the comparer's path tie-break is what makes the
                // order of equal scores deterministic.
                scored.Sort(CompareScoredPaths);
            }

            return scored;
        }

        /// <summary>
        /// Orders by score descending, then by path ascending ignoring case, with nulls last.
        /// Example: (b,50), (A,50), (c,70) sorts to c, A, b.
        /// </summary>
        private static int CompareScoredPaths(ScoredPath left, ScoredPath right)
        {
            if (left == null && right == null)
            {
                return 0;
            }

            if (left == null)
            {
                return 1;
            }

            if (right == null)
            {
                return -1;
            }

            int compare = right.Score.CompareTo(left.Score);
            if (compare != 0)
            {
                return compare;
            }

            return string.Compare(left.Path, right.Path, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A node's score is the highest single query score, not a sum over queries; the node's
        /// features are computed once and reused for every query.
        /// </summary>
        private static int ScoreNode(FileSearchNode node, List<TokenizedPath> queries)
        {
            if (node == null || queries == null || queries.Count == 0)
            {
                return 0;
            }

            var candidates = new FileNameFeatures(node);
            int fallbackScore = 0;
            for (int i = 0; i < queries.Count; i++)
            {
                int queryScore = ScoreQuery(candidates, queries[i]);
                if (queryScore > fallbackScore)
                {
                    fallbackScore = queryScore;
                }
            }

            return fallbackScore;
        }

        /// <summary>
        /// Example: query words [walk, cycle] against a node named WalkCycle, whose name words are
        /// walk and cycle: each word scores 40, total 80, breadth 2*30/2 = 30, coverage 8, result
        /// 118.
        /// </summary>
        private static int ScoreQuery(FileNameFeatures candidates, TokenizedPath query)
        {
            if (candidates == null || query == null
                || query.Tokens == null || query.Tokens.Count == 0)
            {
                return 0;
            }

            int total = 0;
            int matchedCount = 0;
            int bestTokenScore = 0;
            for (int i = 0; i < query.Tokens.Count; i++)
            {
                int tokenScore = ScoreToken(candidates, query.Tokens[i]);
                if (tokenScore <= 0)
                {
                    continue;
                }

                matchedCount++;
                total += tokenScore;
                if (tokenScore > bestTokenScore)
                {
                    bestTokenScore = tokenScore;
                }
            }

            if (matchedCount == 0)
            {
                return 0;
            }

            // A query whose best word scores below 22 yields nothing, so matches only on path
            // words (at most 18) or name substrings (20) never qualify on their own; they only add
            // to a query that also has a stronger word.
            if (bestTokenScore < FuzzyNameScore)
            {
                return 0;
            }

            // Integer division scales 30 by the fraction of the query's words that matched, e.g. 2
            // of 3 gives 60/3 = 20; the coverage bonus of 8 applies once two or more words match.
            int breadth = matchedCount * PrefixNameScore / query.Tokens.Count;
            int coverage = matchedCount > 1 ? ContainsPathScore : 0;
            return total + breadth + coverage;
        }

        /// <summary>
        /// Takes the maximum over name words, extension aliases (exact or prefix only), path words,
        /// and a substring test on the lowercased full name. That last test lets a query word
        /// spanning a word boundary still score 20, e.g. "kcyc" inside "walkcycle". Query words are
        /// already lowercase from WordSplitter, which makes this test line up with LowerName.
        /// </summary>
        private static int ScoreToken(FileNameFeatures candidates, string displayToken)
        {
            if (candidates == null || string.IsNullOrEmpty(displayToken))
            {
                return 0;
            }

            int score = 0;
            score = Math.Max(score, ScoreNameTokens(displayToken, candidates.NameTokens));
            score = Math.Max(score, ScoreTokens(displayToken, candidates.ExtensionHints, ExactExtensionScore, PrefixExtensionScore, 0));
            score = Math.Max(score, ScoreTokens(displayToken, candidates.PathTokens, ExactPathScore, PrefixPathScore, ContainsPathScore));
            if (displayToken.Length >= 4
                && candidates.LowerName.Contains(displayToken))
            {
                score = Math.Max(score, ContainsNameScore);
            }

            return score;
        }

        /// <summary>
        /// For each name word, the first tier that applies ends the checks for that word: exact 40,
        /// prefix 30 for tokens of 2 or more characters, substring 20 for 4 or more, otherwise
        /// fuzzy 22. The best result over all words is returned. Because substring is tried before
        /// fuzzy, "walk" against "walks" scores 20 there, not 22.
        /// </summary>
        private static int ScoreNameTokens(string token, List<string> values)
        {
            if (string.IsNullOrEmpty(token) || values == null || values.Count == 0)
            {
                return 0;
            }

            int best = 0;
            for (int i = 0; i < values.Count; i++)
            {
                string value = values[i];
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                if (string.Equals(value, token, StringComparison.Ordinal))
                {
                    best = Math.Max(best, ExactNameScore);
                    continue;
                }

                if (token.Length >= 2
                    && value.StartsWith(token, StringComparison.Ordinal))
                {
                    best = Math.Max(best, PrefixNameScore);
                    continue;
                }

                if (token.Length >= 4
                    && value.Contains(token))
                {
                    best = Math.Max(best, ContainsNameScore);
                    continue;
                }

                if (IsFuzzyMatch(token, value))
                {
                    best = Math.Max(best, FuzzyNameScore);
                }
            }

            return best;
        }

        /// <summary>
        /// Uses the same exact, prefix and substring ladder as name words, with caller-supplied
        /// scores and no fuzzy tier; passing 0 as containsScore turns the substring tier off, as
        /// done for extension aliases.
        /// </summary>
        private static int ScoreTokens(
            string token,
            List<string> values,
            int exactScore,
            int prefixScore,
            int containsScore)
        {
            if (string.IsNullOrEmpty(token) || values == null || values.Count == 0)
            {
                return 0;
            }

            int best = 0;
            for (int i = 0; i < values.Count; i++)
            {
                string value = values[i];
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                if (string.Equals(value, token, StringComparison.Ordinal))
                {
                    best = Math.Max(best, exactScore);
                    continue;
                }

                if (token.Length >= 2
                    && value.StartsWith(token, StringComparison.Ordinal))
                {
                    best = Math.Max(best, prefixScore);
                    continue;
                }

                if (containsScore > 0
                    && token.Length >= 4
                    && value.Contains(token))
                {
                    best = Math.Max(best, containsScore);
                }
            }

            return best;
        }

        /// <summary>
        /// The asset path identifies a node, with the Id as fallback; a node with neither yields an
        /// empty string, which BuildScoredPaths skips.
        /// </summary>
        private static string GetPath(FileSearchNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            return string.IsNullOrEmpty(node.AssetPath)
                ? node.Id ?? string.Empty
                : node.AssetPath;
        }

        /// <summary>
        /// Applies only when both strings are longer than 3 characters and their lengths differ by
        /// at most 1. It accepts a swap of two neighbouring characters ("walk"/"wlak"), one
        /// insertion or deletion ("cycle"/"cycles"), or one substitution ("walk"/"talk").
        /// </summary>
        private static bool IsFuzzyMatch(string token, string value)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(value))
            {
                return false;
            }

            int allowedEdits = GetAllowedEdits(token, value);
            if (allowedEdits <= 0)
            {
                return false;
            }

            // The swap test runs first because a transposition is two substitutions and would fail
            // the single-edit test.
            if (IsAdjacentSwap(token, value))
            {
                return true;
            }

            return IsWithinEdits(token, value, allowedEdits);
        }

        /// <summary>
        /// Returns 1 or 0, gating fuzzy matching to strings of 4 or more characters with lengths
        /// within one of each other.
        /// </summary>
        private static int GetAllowedEdits(string token, string value)
        {
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(value))
            {
                return 0;
            }

            if (token.Length <= 3 || value.Length <= 3)
            {
                return 0;
            }

            if (Math.Abs(token.Length - value.Length) > 1)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Only an allowance of exactly one edit is handled; equal strings count as a match.
        /// </summary>
        private static bool IsWithinEdits(string token, string value, int allowedEdits)
        {
            if (allowedEdits != 1)
            {
                return false;
            }

            if (string.Equals(token, value, StringComparison.Ordinal))
            {
                return true;
            }

            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(value))
            {
                return false;
            }

            return IsOneEditApart(token, value);
        }

        /// <summary>
        /// For equal lengths, counts differing positions and allows one. For lengths differing by
        /// one, walks both strings and lets the longer one skip a single character; any character
        /// left over in the longer string at the end is that one extra character. Example: "cycle"
        /// vs "cycxle" matches up to l/x, skips x, then matches the rest.
        /// </summary>
        private static bool IsOneEditApart(string left, string right)
        {
            int leftLength = left.Length;
            int rightLength = right.Length;
            if (Math.Abs(leftLength - rightLength) > 1)
            {
                return false;
            }

            if (leftLength == rightLength)
            {
                int mismatches = 0;
                for (int i = 0; i < leftLength; i++)
                {
                    if (left[i] != right[i])
                    {
                        mismatches++;
                        if (mismatches > 1)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            string shorter = leftLength < rightLength ? left : right;
            string longer = leftLength < rightLength ? right : left;
            int shortIndex = 0;
            int longIndex = 0;
            int skipped = 0;
            while (shortIndex < shorter.Length && longIndex < longer.Length)
            {
                if (shorter[shortIndex] == longer[longIndex])
                {
                    shortIndex++;
                    longIndex++;
                    continue;
                }

                skipped++;
                if (skipped > 1)
                {
                    return false;
                }

                longIndex++;
            }

            return true;
        }

        /// <summary>
        /// Finds the first differing position; the next difference must be the very next index, the
        /// two characters must be exchanged, and the rest must match. Example: "walk" vs "wlak"
        /// differ at 1 and 2 with a and l exchanged. Strings with zero or one difference return
        /// false.
        /// </summary>
        private static bool IsAdjacentSwap(string left, string right)
        {
            if (left.Length != right.Length)
            {
                return false;
            }

            int firstMismatch = -1;
            for (int i = 0; i < left.Length; i++)
            {
                if (left[i] == right[i])
                {
                    continue;
                }

                if (firstMismatch < 0)
                {
                    firstMismatch = i;
                    continue;
                }

                if (i != firstMismatch + 1)
                {
                    return false;
                }

                return left[firstMismatch] == right[i]
                    && left[i] == right[firstMismatch]
                    && TailsMatch(left, right, i + 1);
            }

            return false;
        }

        /// <summary>
        /// Relies on the caller having checked that both strings have the same length.
        /// </summary>
        private static bool TailsMatch(string left, string right, int start)
        {
            for (int i = start; i < left.Length; i++)
            {
                if (left[i] != right[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Per-node match data: the lowercased full name for substring tests, the deduplicated
        /// lowercase words of the name and of the asset path, and search aliases for the file's
        /// extension.
        /// </summary>
        private sealed class FileNameFeatures
        {
            internal readonly string LowerName;
            internal readonly List<string> NameTokens;
            internal readonly List<string> PathTokens;
            internal readonly List<string> ExtensionHints;

            internal FileNameFeatures(FileSearchNode node)
            {
                string name = node.Name ?? string.Empty;
                string path = node.AssetPath ?? string.Empty;
                LowerName = name.ToLowerInvariant();
                NameTokens = WordSplitter.SplitWords(name);
                PathTokens = WordSplitter.SplitWords(path);
                ExtensionHints = GetExtensionHints(path);
            }

            private static List<string> GetExtensionHints(string path)
            {
                var aliases = new List<string>();
                string extension = Path.GetExtension(path ?? string.Empty);
                if (string.IsNullOrEmpty(extension))
                {
                    return aliases;
                }

                // The extension is lowercased before comparison, so it must equal a table entry in
                // lowercase form. Unlisted extensions get no aliases, but the extension still
                // appears among the path words, since the path is split at the dot.
                string key = extension.ToLowerInvariant();
                if (key == StringTable.m())
                {
                    Add(aliases, StringTable.Bu());
                }
                else if (key == StringTable.CH())
                {
                    Add(aliases, StringTable.lS());
                    Add(aliases, StringTable.MH());
                    Add(aliases, StringTable.GetString3145());
                }
                else if (key == StringTable.GetString3135())
                {
                    Add(aliases, StringTable.GetString3146());
                }
                else if (key == StringTable.GX())
                {
                    Add(aliases, StringTable.rf());
                }
                else if (key == StringTable.GetString3136())
                {
                    Add(aliases, StringTable.yf());
                    Add(aliases, StringTable.GetString3147());
                }
                else if (key == StringTable.Pg())
                {
                    Add(aliases, StringTable.GetString3148());
                    Add(aliases, StringTable.wC());
                }
                else if (key == StringTable.cl()
                    || key == StringTable.GetString3137()
                    || key == StringTable.GetString3138()
                    || key == StringTable.GetString3139()
                    || key == StringTable.GetString3140()
                    || key == StringTable.GetString3141())
                {
                    Add(aliases, StringTable.Xm());
                    Add(aliases, StringTable.HJ());
                }
                else if (key == StringTable.GetString3142()
                    || key == StringTable.GetString3143()
                    || key == StringTable.GetString3144())
                {
                    Add(aliases, StringTable.GetString3149());
                    Add(aliases, StringTable.GetString3150());
                }

                return aliases;
            }

            /// <summary>
            /// Skips empty values and values already present, so aliases stay unique in insertion
            /// order.
            /// </summary>
            private static void Add(List<string> values, string value)
            {
                if (values == null || string.IsNullOrEmpty(value))
                {
                    return;
                }

                for (int i = 0; i < values.Count; i++)
                {
                    if (string.Equals(values[i], value, StringComparison.Ordinal))
                    {
                        return;
                    }
                }

                values.Add(value);
            }
        }
    }
}
