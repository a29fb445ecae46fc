/*
 * Parses and reshapes ticket text made of header-delimited sections and key/value fields.
 * ParseSections splits text at HeaderRegex matches into CommentBlock records, with each header
 * cleaned by ExtractCommentBody; RemoveEmptyCommentBlocks, BuildBlockDictionary, FindTaggedSegment
 * and RewriteBlockItems all work from that list, so they agree on where sections begin and end.
 * Other helpers match fields and fenced blocks with StringTable patterns, cap text by length or
 * line, strip trailing comments outside quoted strings while keeping the original line endings,
 * drop enum qualifiers, and format reference lines through KnowledgeFactory and a NimbleRegistry.
 * The only shared state is the two static compiled regexes, built once from StringTable patterns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ElvoLia.Tickets;
using App.Factories;
using TicketProcessing;
using Localization;

namespace App.AssetPaths
{
    /// <summary>
    /// No state is kept between calls apart from the two readonly regexes. Results come back
    /// through return values or out and ref parameters, so the helpers can be called in any order
    /// and from several callers.
    /// </summary>
    internal static class TicketTextHelpers
    {
        /// <summary>
        /// Normalise un en-tête de section, nettoyant les astérisques et dièses.
        /// </summary>
        internal static string ExtractCommentBody(string s)
        {
            // Null or blank input gives an empty string rather than null, so ParseSections always
            // gets a usable header name and BuildBlockDictionary can skip blank names with a
            // single check.
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            string cleaned = s.Trim();
            
            // The MX-prefixed form is tested first: leading '#' characters are removed, then every
            // match of the pd pattern is deleted. Ordinal comparison keeps the prefix test
            // independent of the current culture.
            if (cleaned.StartsWith(StringTable.MX(), StringComparison.Ordinal))
            {
                return System.Text.RegularExpressions.Regex.Replace(cleaned.TrimStart('#').Trim(), StringTable.pd(), string.Empty).Trim();
            }
            
            // Symmetric wrappers are tried in a fixed order, and the first pair found at both ends
            // wins. A pE pair loses three characters at each end, a pe pair two, and a pF pair
            // one. Example: a 10-character text wrapped in pE keeps Substring(3, 4), its middle
            // four characters. The length guards keep the Substring length from going negative
            // when the markers overlap.
            if (cleaned.StartsWith(StringTable.pE(), StringComparison.Ordinal) && cleaned.EndsWith(StringTable.pE(), StringComparison.Ordinal) && cleaned.Length >= 6)
            {
                return cleaned.Substring(3, cleaned.Length - 6).Trim(); 
            }
            
            if (cleaned.StartsWith(StringTable.pe(), StringComparison.Ordinal) && cleaned.EndsWith(StringTable.pe(), StringComparison.Ordinal) && cleaned.Length >= 4)
            {
                return cleaned.Substring(2, cleaned.Length - 4).Trim(); 
            }
            
            if (cleaned.StartsWith(StringTable.pF(), StringComparison.Ordinal) && cleaned.EndsWith(StringTable.pF(), StringComparison.Ordinal) && cleaned.Length >= 2)
            {
                return cleaned.Substring(1, cleaned.Length - 2).Trim(); 
            }
            
            // Fallback: runs of '#', '*' and spaces are removed from both ends. For example, "##
            // Goal **" becomes "Goal".
            return cleaned.Trim(new char[] { '#', '*', ' ' }).Trim();
        }

        internal static string NormalizeExtension(string p)
        {
            // Null becomes empty. Every leading dot is removed and the text is lowercased with the
            // invariant culture, so " ..PNG" gives "png".
            return (p ?? "").Trim().TrimStart('.').ToLowerInvariant();
        }

        /// <summary>
        /// Built once and shared by ParseSections and FindNextHeader, so the section boundaries and
        /// the boundary search use the same header definition.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex HeaderRegex = new System.Text.RegularExpressions.Regex(StringTable.QW(), System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Immutable description of one section. start is the index of the header match,
        /// contentStart is the first character after the header line, end is the start of the next
        /// header (or the text length for the last block), and body is the trimmed text between
        /// contentStart and end. Consecutive blocks cover the text from the first header to the end
        /// with no gaps.
        /// </summary>
        private sealed class CommentBlock
        {
            private readonly string header;
            private readonly int start;
            private readonly int contentStart;
            private readonly int end;
            private readonly string body;

            internal CommentBlock(string header, int start, int contentStart, int end, string body)
            {
                this.header = header;
                this.start = start;
                this.contentStart = contentStart;
                this.end = end;
                this.body = body;
            }

            internal string GetHeader()
            {
                return header;
            }

            internal int GetStart()
            {
                return start;
            }

            internal int GetContentStart()
            {
                return contentStart;
            }

            internal int GetEnd()
            {
                return end;
            }

            internal string GetBody()
            {
                return body;
            }
        }

        /// <summary>
        /// Extrait la structure en-têtes de section <-> contenu du ticket (limites, indices).
        /// </summary>
        private static System.Collections.Generic.List<CommentBlock> ParseSections(string rawContent)
        {
            // Returns an empty list, never null, for empty text or text with no header match.
            System.Collections.Generic.List<CommentBlock> list = new System.Collections.Generic.List<CommentBlock>();
            if (string.IsNullOrEmpty(rawContent)) return list;

            System.Text.RegularExpressions.MatchCollection matches = HeaderRegex.Matches(rawContent);
            if (matches.Count == 0) return list;

            for (int i = 0; i < matches.Count; i++)
            {
                System.Text.RegularExpressions.Match m = matches[i];
                // Content begins after the newline that ends the header line. A header on the last
                // line with no newline gets content starting at the text length, so its body is
                // empty.
                int endOfHeader = rawContent.IndexOf('\n', m.Index + m.Length);
                int contentStart = endOfHeader == -1 ? rawContent.Length : endOfHeader + 1;

                // Each section runs up to the next header match, so text before the first header
                // belongs to no block.
                int contentEnd = i + 1 < matches.Count ? matches[i + 1].Index : rawContent.Length;
                // Guards against the next header starting before this header's line ends. Example:
                // a header at 0 with a newline at 20 and the next match at 7 gives contentStart 21
                // and contentEnd 7. The clamp sets contentStart to 7, the body becomes empty, and
                // Substring never gets a negative length.
                if (contentStart > contentEnd) contentStart = contentEnd;

                // The cleaned name is what callers compare against, so lookups by header must
                // compare cleaned names as well.
                string rawHeaderName = ExtractCommentBody(m.Value);
                string contentValue = rawContent.Substring(contentStart, contentEnd - contentStart).Trim();

                list.Add(new CommentBlock(rawHeaderName, m.Index, contentStart, contentEnd, contentValue));
            }
            return list;
        }

        /// <summary>
        /// Localise la prochaine frontière d'en-tête à partir d'un offset donné.
        /// </summary>
        private static int FindNextHeader(string text, int start)
        {
            // Returns -1 for empty text or for a start outside [0, Length). Callers treat -1 as
            // "run to the end of the text".
            if (string.IsNullOrEmpty(text) || start < 0 || start >= text.Length)
                return -1;

            // The scan begins at start, so only headers at or after that offset are found. The
            // returned index is absolute within text.
            System.Text.RegularExpressions.Match m = HeaderRegex.Match(text, start);
            if (!m.Success) return -1;
            return m.Index;
        }

        /// <summary>
        /// Retourne le chemin de la cible lorsque le nom et le chemin sont renseignés, sinon le nom.
        /// </summary>
        internal static string ChooseTicketValue(Ticket ticket, string targetName, string targetPath)
        {
            // When either value is null or empty, targetName is returned as it is, possibly null
            // or empty. The path is returned only when both are present.
            if (string.IsNullOrEmpty(targetName) || string.IsNullOrEmpty(targetPath))
            {
                return targetName;
            }
            return targetPath;
        }

        /// <summary>
        /// Collecte, pour chaque ligne commençant par le marqueur, le début de la ligne jusqu'au premier point-virgule inclus.
        /// </summary>
        internal static System.Collections.Generic.List<string> SplitDirectiveStatements(string tags, out System.Collections.Generic.List<string> iconTags)
        {
            // The out list and the returned list are the same instance, so the caller can read the
            // result from either one.
            iconTags = new System.Collections.Generic.List<string>();
            // Whitespace or null input yields the empty list.
            if (string.IsNullOrWhiteSpace(tags)) return iconTags;

            // Splits on the DG and bZ separators and drops empty entries. Each remaining line is
            // trimmed before the pf prefix test, so indentation does not stop a line from
            // matching.
            string[] lines = tags.Split(new string[] { StringTable.DG(), StringTable.bZ() }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string l in lines)
            {
                string t = l.Trim();
                if (t.StartsWith(StringTable.pf(), StringComparison.Ordinal))
                {
                    // Only marked lines containing a ';' contribute, and everything after the
                    // first ';' is dropped. For example, a marked line whose first ';' is at index
                    // 8 contributes its first nine characters.
                    int idx = t.IndexOf(';');
                    if (idx >= 0)
                    {
                        string keyword = t.Substring(0, idx + 1);
                        iconTags.Add(keyword);
                    }
                }
            }
            return iconTags;
        }

        /// <summary>
        /// Retire les sections dont le contenu est vide.
        /// </summary>
        internal static string RemoveEmptyCommentBlocks(string text)
        {
            // Null stays null and empty stays empty. Text with no header match is returned
            // unchanged.
            if (string.IsNullOrEmpty(text)) return text;
            System.Collections.Generic.List<CommentBlock> sections = ParseSections(text);
            if (sections.Count == 0) return text;

            StringBuilder sb = new StringBuilder(text.Length);
            // lastPos is the end of the text copied or skipped so far. Any gap between it and the
            // next block start, such as a preamble before the first header, is copied verbatim.
            int lastPos = 0;

            foreach (CommentBlock sec in sections)
            {
                if (sec.GetStart() > lastPos)
                {
                    sb.Append(text, lastPos, sec.GetStart() - lastPos);
                }

                // A block is kept whole, header line plus content, only when its trimmed body has
                // visible text. Otherwise its whole span, from the header to the next header, is
                // left out.
                if (!string.IsNullOrWhiteSpace(sec.GetBody()))
                {
                    sb.Append(text, sec.GetStart(), sec.GetEnd() - sec.GetStart());
                }

                lastPos = sec.GetEnd();
            }

            if (lastPos < text.Length)
            {
                sb.Append(text, lastPos, text.Length - lastPos);
            }

            return sb.ToString();
        }

        internal static System.Collections.Generic.Dictionary<string, string> ParseNamedFields(string text, out string goal, out string currentState, out string expectedBehavior, out string userReferences, out string rules)
        {
            // The out values are set first so they are defined on every path, including the early
            // return and the exception.
            goal = string.Empty;
            currentState = string.Empty;
            expectedBehavior = string.Empty;
            userReferences = string.Empty;
            rules = string.Empty;

            System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
            // Null or empty text returns an empty dictionary without throwing. Only non-empty text
            // can reach the FormatException below.
            if (string.IsNullOrEmpty(text))
            {
                return dict;
            }

            // Multiline lets anchors match at every line, and Singleline lets '.' cross newlines,
            // so a field value can span several lines up to whatever the pG pattern treats as the
            // end.
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(text, StringTable.pG(), System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                // Keys and values come from the pg and pH named groups and are trimmed. A repeated
                // key overwrites the earlier value, unlike BuildBlockDictionary, which
                // concatenates repeats.
                dict[match.Groups[StringTable.pg()].Value.Trim()] = match.Groups[StringTable.pH()].Value.Trim();
            }

            // Non-empty text that yields no field at all is rejected with a FormatException, so
            // callers must be ready to catch it.
            if (dict.Count == 0)
            {
                throw new System.FormatException(StringTable.ph());
            }

            string fieldValue;
            // Each of the five known keys fills one out value. A key that is absent leaves its out
            // value empty.
            if (dict.TryGetValue(GlobalState.Text87, out fieldValue)) goal = fieldValue.Trim();
            if (dict.TryGetValue(GlobalState.Text88, out fieldValue)) currentState = fieldValue.Trim();
            if (dict.TryGetValue(GlobalState.Text89, out fieldValue)) expectedBehavior = fieldValue.Trim();
            if (dict.TryGetValue(GlobalState.Text90, out fieldValue)) userReferences = fieldValue.Trim();
            if (dict.TryGetValue(GlobalState.Text91, out fieldValue)) rules = fieldValue.Trim();

            return dict;
        }

        internal static void ReadDefaultedPair(string content, out string currentState, out string expectedBehavior)
        {
            // A missing header falls back to the pI or Cg default. A header that is present with
            // an empty body keeps the empty value.
            System.Collections.Generic.Dictionary<string, string> dict = BuildBlockDictionary(content);
            currentState = dict.ContainsKey(GlobalState.Text84) ? dict[GlobalState.Text84] : StringTable.pI();
            expectedBehavior = dict.ContainsKey(GlobalState.Text85) ? dict[GlobalState.Text85] : StringTable.Cg();
            
            // The detail log fires only when the resulting value is empty, for example when the
            // header exists but its body is blank.
            if (string.IsNullOrEmpty(currentState)) Logger.LogDetail(StringTable.pi() + GlobalState.Text84);
            if (string.IsNullOrEmpty(expectedBehavior)) Logger.LogDetail(StringTable.pJ() + GlobalState.Text85);
        }

        /// <summary>
        /// Parse les sections du texte en dictionnaire en-tête -> contenu.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<string, string> BuildBlockDictionary(string rawContent)
        {
            System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
            // Null or empty input yields an empty dictionary. Text without headers also ends up
            // empty, because ParseSections finds no blocks.
            if (string.IsNullOrEmpty(rawContent)) return dict;

            System.Collections.Generic.List<CommentBlock> sections = ParseSections(rawContent);
            foreach (CommentBlock sec in sections)
            {
                string header = sec.GetHeader();
                string value = sec.GetBody();
                // Sections whose header cleans to blank are skipped, so they never become
                // dictionary keys.
                if (string.IsNullOrWhiteSpace(header)) continue;

                // Repeated headers are merged in document order. Two sections with the same
                // cleaned header and bodies "a" and "b" give "a" + bZ + "b".
                if (!dict.ContainsKey(header))
                {
                    dict[header] = value;
                }
                else
                {
                    dict[header] += StringTable.bZ() + value;
                }
            }

            return dict;
        }

        internal static System.Collections.Generic.Dictionary<string, string> ParseKeyValueMatches(string text)
        {
            System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
            // text must not be null, since Regex.Matches throws on null. Group 1 is taken as the
            // key and group 2 as the value, and Singleline lets the value cross newlines.
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(text, StringTable.pj(), System.Text.RegularExpressions.RegexOptions.Singleline);
            foreach (System.Text.RegularExpressions.Match match in matches)
            {
                string key = match.Groups[1].Value.Trim();
                string value = match.Groups[2].Value.Trim();
                // Duplicate keys are joined with bZ in match order, the same way
                // BuildBlockDictionary merges repeated headers.
                if (!dict.ContainsKey(key))
                {
                    dict[key] = value;
                }
                else
                {
                    dict[key] += StringTable.bZ() + value;
                }
            }
            return dict;
        }

        internal static string ExtractSection(string userReferences)
        {
            // Blank input returns null, and null is also the result when no value or fenced block
            // is found.
            if (string.IsNullOrWhiteSpace(userReferences)) return null;
            System.Collections.Generic.Dictionary<string, string> dict = ParseKeyValueMatches(userReferences);
            string val;
            // A pK entry from the key/value form takes precedence over any fenced block.
            if (dict != null && dict.TryGetValue(StringTable.pK(), out val))
            {
                return val;
            }
            // "\r\n" is listed first, so a Windows line ending is consumed as one separator rather
            // than producing an extra empty line.
            string[] lines = userReferences.Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.None);
            System.Text.StringBuilder fenceBuilder = new System.Text.StringBuilder();
            bool inFence = false;
            foreach (string lineRaw in lines)
            {
                string line = lineRaw.Trim();
                // An opening line, pk matched case-insensitively, starts a fence and clears
                // anything collected so far. If several fences open before a close, only the last
                // one is returned.
                if (System.Text.RegularExpressions.Regex.IsMatch(line, StringTable.pk(), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    inFence = true;
                    fenceBuilder.Clear();
                }
                else if (inFence)
                {
                    // A pL or pl line inside the fence ends the whole scan. A fence that is never
                    // closed collects through the last line.
                    if (System.Text.RegularExpressions.Regex.IsMatch(line, StringTable.pL(), System.Text.RegularExpressions.RegexOptions.IgnoreCase) || System.Text.RegularExpressions.Regex.IsMatch(line, StringTable.pl()))
                    {
                        break;
                    }
                    // The untrimmed line is appended, which keeps indentation inside the fenced
                    // block.
                    fenceBuilder.AppendLine(lineRaw);
                }
            }
            string fenceContent = fenceBuilder.ToString().Trim();
            if (!string.IsNullOrWhiteSpace(fenceContent))
            {
                return fenceContent;
            }
            return null;
        }

        internal static string[] SplitChunks(string raw)
        {
            // Blank input gives an empty array, not null.
            if (string.IsNullOrWhiteSpace(raw)) return Array.Empty<string>();

            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(raw, StringTable.pM());
            if (matches.Count == 0)
            {
                // With no pM match the whole trimmed text is returned as a single chunk, without
                // the pm content filter applied below.
                return new string[] { raw.Trim() };
            }

            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(matches.Count);
            for (int i = 0; i < matches.Count; i++)
            {
                int start = matches[i].Index;
                // Each chunk runs from one match to the next, or to the end of the text, and any
                // text before the first match is dropped. Example: matches at 0 and 40 in a
                // 100-character text give the chunks [0,40) and [40,100).
                int end = (i + 1 < matches.Count) ? matches[i + 1].Index : raw.Length;
                if (end > start)
                {
                    string item = raw.Substring(start, end - start).Trim();
                    // Chunks are kept only if they contain pm, compared ordinally and ignoring
                    // case.
                    if (!string.IsNullOrWhiteSpace(item) && item.Contains(StringTable.pm(), StringComparison.OrdinalIgnoreCase))
                    {
                        list.Add(item);
                    }
                }
            }
            return list.ToArray();
        }

        internal static string MergeUserReferences(string s, int limit, Ticket ticket)
        {
            // The untruncated text is kept so that the hidden-line count below can compare line
            // totals before and after cutting.
            string originalCode = s;

            // ticket and its userReferences must be non-null. Lines that start with hD and are at
            // least five characters long contribute the four characters after the first one as a
            // symbol.
            System.Collections.Generic.List<string> symbols = ticket.userReferences.Split('\n')
                .Where(l => l.StartsWith(StringTable.hD()) && l.Length >= 5)
                .Select(l => l.Substring(1, 4))
                .ToList();

            // Lines of s that mention any symbol are collected before truncation, so they can be
            // re-added if the cut removes them.
            System.Collections.Generic.List<string> behaviorLines = s.Split('\n').Where(delegate (string line)
            {
                return symbols.Any(delegate (string symbol)
                {
                    return line.Contains(symbol ?? StringTable.o());
                });
            }).ToList<string>();

            // traitement de la limite de caractères
            if (s.Length > limit)
            {
                // The search runs backward from index limit. If the next newline after that point
                // exists, the cut lands there, so the line crossing the limit is kept whole.
                // Example: length 100, limit 50, newlines at 30 and 70 give the first 70
                // characters.
                int cutIndex = s.LastIndexOf('\n', limit);
                if (cutIndex >= 0)
                {
                    int nextNewLine = s.IndexOf('\n', cutIndex + 1);
                    if (nextNewLine >= 0)
                    {
                        s = s.Substring(0, nextNewLine);
                    }
                    else
                    {
                        s = s.Substring(0, cutIndex);
                    }
                }
                else
                {
                    // With no newline at or before limit, the text is cut hard at limit
                    // characters.
                    s = s.Substring(0, limit);
                }
            }

            // Symbol lines that no longer appear after the cut are appended, each on its own
            // bZ-separated line, in their original order.
            foreach (string symbol in behaviorLines)
            {
                if (!s.Contains(symbol))
                {
                    s += StringTable.bZ() + symbol;
                }
            }

            // Re-appended lines add to shownCount, so they lower the hidden count. For example, 10
            // original lines with 6 shown gives 4 hidden, and pN is formatted with that number.
            int linesCount = originalCode.Split('\n').Length;
            int shownCount = s.Split('\n').Length;
            int hiddenLines = linesCount - shownCount;
            if (hiddenLines > 0)
            {
                s = s.Trim() + string.Format(StringTable.pN(), hiddenLines);
            }

            return s.Trim();
        }



        /// <summary>
        /// s must be non-null. Each token is removed with an ordinal Replace in list order, so each
        /// removal acts on the output of the previous one, and then the structural keywords are
        /// removed as well.
        /// </summary>
        internal static string RemoveMarkerTokens(string s)
        {
            System.Collections.Generic.List<string> forbiddens = new System.Collections.Generic.List<string>();
            forbiddens.Add(StringTable.pn());
            forbiddens.Add(StringTable.pO());
            forbiddens.Add(StringTable.po());
            forbiddens.Add(StringTable.pP());
            forbiddens.Add(GlobalState.Text103);
            forbiddens.Add(GlobalState.Text104);
            forbiddens.Add(GlobalState.Text107);
            forbiddens.Add(GlobalState.Text106);
            forbiddens.Add(GlobalState.Text108);
            
            foreach (string f in forbiddens)
            {
                s = s.Replace(f, string.Empty);
            }
            return RemoveStructuralKeywords(s);
        }

        internal static string TrimAfterLastBrace(string raw)
        {
            // Everything after the last '}' is dropped and the brace itself is kept, so "{a} tail"
            // becomes "{a}". Text without a brace is returned unchanged.
            int lastBrace = raw.LastIndexOf('}');
            if (lastBrace == -1) return raw;
            return raw.Substring(0, lastBrace + 1);
        }

        internal static string RemoveStructuralKeywords(string s)
        {
            // Null or empty input gives an empty string rather than null.
            if (string.IsNullOrEmpty(s)) return string.Empty;
            System.Collections.Generic.List<string> forbiddens = new System.Collections.Generic.List<string>();
            forbiddens.Add(StringTable.pp());
            forbiddens.Add(StringTable.pQ());
            forbiddens.Add(StringTable.pq());
            forbiddens.Add(StringTable.pR());
            forbiddens.Add(StringTable.lq());
            forbiddens.Add(StringTable.FR());
            foreach (string f in forbiddens)
            {
                s = s.Replace(f, string.Empty);
            }
            // The pr pattern is applied after the literal removals, so it sees the text with those
            // tokens already removed.
            s = System.Text.RegularExpressions.Regex.Replace(s, StringTable.pr(), string.Empty);
            return s.Trim();
        }

        internal static string BuildTaggedSegment(string raw)
        {
            // The bz suffix is always appended, so input with no tagged segment yields just bz.
            return FindTaggedSegment(raw) + StringTable.bz();
        }

        internal static string ReplaceSegment(string raw)
        {
            string info = FindTaggedSegment(raw);
            // When no segment is found the input is returned unchanged, without the trim applied
            // below.
            if (string.IsNullOrEmpty(info)) return raw;
            // String.Replace removes every occurrence of the segment text, not only the one found.
            return raw.Replace(info, StringTable.o()).Trim();
        }

        private static string FindTaggedSegment(string raw)
        {
            if (string.IsNullOrEmpty(raw)) return string.Empty;

            string searchTarget = GlobalState.Text74;
            // First choice: a parsed section whose cleaned header equals Text74, ignoring case.
            // The result spans the header line through the content, up to the next header.
            CommentBlock info = ParseSections(raw).FirstOrDefault(delegate (CommentBlock block)
            {
                return string.Equals(block.GetHeader(), searchTarget, StringComparison.OrdinalIgnoreCase);
            });
            if (info != null)
            {
                return raw.Substring(info.GetStart(), info.GetEnd() - info.GetStart()).Trim();
            }

            // Fallback: the first case-insensitive occurrence of Text73 anywhere in the text. The
            // segment runs from there to the next header after the marker, or to the end of the
            // text.
            string startMarker = GlobalState.Text73;
            int startIdx = raw.IndexOf(startMarker, StringComparison.OrdinalIgnoreCase);
            if (startIdx == -1) return string.Empty;

            int headerEndIdx = startIdx + startMarker.Length;
            int nextHeaderIdx = FindNextHeader(raw, headerEndIdx);
            // FindNextHeader also returns -1 when the marker ends exactly at the end of the text,
            // which this line turns into a segment that runs to the end.
            if (nextHeaderIdx == -1) nextHeaderIdx = raw.Length;

            return raw.Substring(startIdx, nextHeaderIdx - startIdx).Trim();
        }

        /// <summary>
        /// Compiled once. Callers read group 1 of its first match.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex PrimaryGroupRegex = new System.Text.RegularExpressions.Regex(StringTable.Qv(), System.Text.RegularExpressions.RegexOptions.Compiled);

        internal static string ExtractPrimaryGroup(string raw)
        {
            // raw must be non-null. Without a match the result is null, while a match with an
            // empty group 1 gives an empty string.
            System.Text.RegularExpressions.Match m = PrimaryGroupRegex.Match(raw);
            if (m.Success)
            {
                return m.Groups[1].Value;
            }
            return null;
        }

        internal static string ExtractFallbackGroup(string raw)
        {
            string fenceCode = ExtractPrimaryGroup(raw);
            // The pS pattern is tried only when the primary pattern gives null or empty. It is
            // constructed on every call rather than cached.
            if (!string.IsNullOrEmpty(fenceCode)) return fenceCode;

            System.Text.RegularExpressions.Match match = new System.Text.RegularExpressions.Regex(StringTable.pS()).Match(raw);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
            return null;
        }

        internal static string NormalizeLeadingTag(string rawTrim, string obj, string[] leftTrim, bool removeLeading = false)
        {
            // rawTrim must be non-null. leftTrim must also be non-null, because its length is read
            // in the loop.
            rawTrim = rawTrim.Trim();
            System.Collections.Generic.List<string> enums = new System.Collections.Generic.List<string>();
            enums.Add(StringTable.LS());
            enums.Add(StringTable.ps());
            foreach (string enm in enums)
            {
                string onlyEnumFormat = obj + StringTable.HP() + enm + StringTable.HP();
                string fullFormat = obj + StringTable.HP() + enm;

                // A rewrite happens only when the second element of leftTrim names the current
                // enum name (LS or ps), ignoring case. A shorter leftTrim leaves the text
                // untouched.
                if (leftTrim.Length > 1 && leftTrim[1].Equals(enm, StringComparison.OrdinalIgnoreCase))
                {
                    // The longer form is tested first. "A" + HP + "E" + HP + "x" becomes "A" + HP
                    // + "x", while "A" + HP + "Ex" becomes "Ax" because the enum name and the
                    // separator before it are removed.
                    if (rawTrim.StartsWith(onlyEnumFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        rawTrim = obj + StringTable.HP() + rawTrim.Substring(onlyEnumFormat.Length);
                    }
                    else if (rawTrim.StartsWith(fullFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        rawTrim = obj + rawTrim.Substring(fullFormat.Length);
                    }
                }
            }
            return rawTrim.Trim();
        }

        internal static string CutAtMarkers(string raw)
        {
            // Null and empty input are returned unchanged.
            if (string.IsNullOrEmpty(raw)) return raw;
            
            // pT matches are replaced first, so the two cut markers are searched in the cleaned
            // text.
            raw = System.Text.RegularExpressions.Regex.Replace(raw, StringTable.pT(), StringTable.o());
            
            // The text is cut at the first pt, and then at the first pU in what remains. This
            // leaves everything before the earlier of the two markers.
            int lidx = raw.IndexOf(StringTable.pt());
            if (lidx >= 0) raw = raw.Substring(0, lidx);

            lidx = raw.IndexOf(StringTable.pU());
            if (lidx >= 0) raw = raw.Substring(0, lidx);
            
            return raw.Trim();
        }

        private static string NormalizeLiteralValue(string line, System.Type enumType, string originalTrim, string cleanTrim)
        {
            // Blank input gives an empty string.
            if (string.IsNullOrWhiteSpace(line)) return string.Empty;

            // Retrait des commentaires de fin de ligne (uniquement hors chaînes de caractères)
            line = StripTrailingComment(line);

            // The pairs are compared with exact, case-sensitive equality against the line after
            // comment removal but before trimming. Surrounding whitespace left on a line without a
            // comment therefore prevents a match.
            if (line.Equals(StringTable.pu()) || line.Equals(StringTable.pV()))
            {
                line = StringTable.pv();
            }
            else if (line.Equals(StringTable.pW()) || line.Equals(StringTable.pw()))
            {
                line = StringTable.pX();
            }
            else if (line.Equals(StringTable.px()) || line.Equals(StringTable.pY()))
            {
                line = StringTable.py();
            }

            return line.Trim();
        }

        /// <summary>
        /// Supprime les commentaires de fin de ligne (`//`, `#`) placés HORS des chaînes de caractères.
        /// Garde l'intégrité des URLs (`://`) situées dans les chaînes délimitées par des guillemets et des couleurs hexadécimales (`#RRGGBB`) en fin de ligne.
        /// </summary>
        private static string StripTrailingComment(string line)
        {
            // Quoted spans may use either quote character and are closed only by the same
            // character. A backslash inside a quote skips the next character. An unclosed quote
            // protects the rest of the line, so nothing is removed.
            bool inString = false;
            char quoteChar = '\0';
            bool escaped = false;

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];

                // escaped is set only inside a string, so a backslash outside quotes has no
                // effect.
                if (escaped)
                {
                    escaped = false;
                    continue;
                }

                if (inString)
                {
                    if (c == '\\')
                    {
                        escaped = true;
                    }
                    else if (c == quoteChar)
                    {
                        inString = false;
                    }
                    continue;
                }

                if (c == '"' || c == '\'')
                {
                    inString = true;
                    quoteChar = c;
                    continue;
                }

                // Commentaire //
                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                {
                    // "//" outside quotes cuts the line there. This happens only outside a string,
                    // so a "//" inside a quoted value is kept.
                    return line.Substring(0, i).TrimEnd();
                }

                // Commentaire #
                if (c == '#')
                {
                    // Vérifie si le # est précédé d'un espace ou d'un caractère délimiteur, ou s'il est en première position
                    bool prevOk = i == 0 || char.IsWhiteSpace(line[i - 1]) || StringTable.pZ().Contains(line[i - 1]);
                    // A '#' after a non-delimiter, as in "a#b", is not a comment and scanning
                    // continues.
                    if (prevOk)
                    {
                        // On vérifie si c'est une couleur hexa valide (3, 4, 6 ou 8 chiffres)
                        int hexCount = 0;
                        int j = i + 1;
                        // Counts the contiguous hex digits after the '#'. In "#abc def" the count
                        // stops at the space with 3.
                        while (j < line.Length && IsHexDigit(line[j]))
                        {
                            hexCount++;
                            j++;
                        }

                        // Si c'est une couleur hexadécimale de longueur valide en fin de ligne, on la garde !
                        if (hexCount == 3 || hexCount == 4 || hexCount == 6 || hexCount == 8)
                        {
                            while (j < line.Length && (char.IsWhiteSpace(line[j]) || StringTable.pz().Contains(line[j])))
                            {
                                j++;
                            }

                            // The '#' is kept only if the hex run is followed by nothing but
                            // whitespace or pz characters to the end. "color: #FF00AA" is kept,
                            // but "#abc def" is cut to an empty string because "def" follows.
                            if (j == line.Length)
                            {
                                continue; // C'est une couleur hexa, on ne la supprime pas !
                            }
                        }

                        // Sinon, c'est un véritable commentaire : on le retire et retourne
                        return line.Substring(0, i).TrimEnd();
                    }
                }
            }

            return line;
        }

        /// <summary>
        /// Nettoie le contenu en supprimant les commentaires de fin de ligne (// ou #) 
        /// qui sont situés à l'extérieur des chaînes de caractères.
        /// </summary>
        internal static string StripLineComments(string psContent)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(psContent)) return psContent;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(psContent.Length);
            
            int pos = 0;
            int len = psContent.Length;
            
            while (pos < len)
            {
                // Lire toute la ligne courante
                int lineStart = pos;
                // A line ends at the first '\r' or '\n', so the line text never contains a
                // line-ending character.
                while (pos < len && psContent[pos] != '\r' && psContent[pos] != '\n')
                {
                    pos++;
                }
                int lineEnd = pos;
                string line = psContent.Substring(lineStart, lineEnd - lineStart);

                // Les lignes correspondant au motif sont conservées telles quelles
                if (System.Text.RegularExpressions.Regex.IsMatch(line, StringTable.QA(), System.Text.RegularExpressions.RegexOptions.CultureInvariant))
                {
                    sb.Append(line);
                }
                else
                {
                    // Optimisations locales via ReadOnlySpan
                    bool hasComment = line.AsSpan().IndexOf('#') >= 0;
                    bool hasLineComment = false;
                    
                    if (!hasComment)
                    {
                        var spanLine = line.AsSpan();
                        int idxSlash = spanLine.IndexOf("//".AsSpan());
                        if (idxSlash >= 0)
                        {
                            hasLineComment = true;
                        }
                    }

                    if (hasComment || hasLineComment)
                    {
                        // Nettoie la ligne courante si elle contient un commentaire
                        string cleanedLine = StripTrailingComment(line);
                        sb.Append(cleanedLine);
                    }
                    else
                    {
                        sb.Append(line);
                    }
                }

                // Préserver les retours à la ligne d'origine exacts (\n, \r ou \r\n)
                if (pos < len)
                {
                    // "\r\n" is copied as one line ending, and a lone '\r' or '\n' is copied as
                    // found, so the output keeps the input's line endings exactly.
                    if (psContent[pos] == '\r')
                    {
                        sb.Append('\r');
                        pos++;
                        if (pos < len && psContent[pos] == '\n')
                        {
                            sb.Append('\n');
                            pos++;
                        }
                    }
                    else
                    {
                        sb.Append('\n');
                        pos++;
                    }
                }
            }

            return sb.ToString();
        }

        internal static void ApplyTypeReplacement(ref string val, ref string original, System.Type enumType, string leftPart)
        {
            // A null or empty val leaves both ref values untouched.
            if (string.IsNullOrEmpty(val)) return;

            val = NormalizeLiteralValue(val, enumType, original, leftPart);
            ConstraintParser.ApplyConstraintConversion(ref val, ref original, enumType, leftPart);

            // The conversion can leave val empty, so the final gI-to-Qa replacement runs only on a
            // non-empty value.
            if (!string.IsNullOrEmpty(val))
            {
                val = val.Replace(StringTable.gI(), StringTable.Qa());
            }
        }

        /// <summary>
        /// Construit les lignes de référence des objets et scripts référencés, résolus via le registre.
        /// </summary>
        internal static string FormatReferenceLines(System.Collections.Generic.List<global::ElvoLia.UI.TicketReference> references, NimbleRegistry registry)
        {
            // Starts from o(). A null or empty list returns it without touching the registry.
            string mdContent = StringTable.o();
            if (references == null || references.Count == 0) return mdContent;

            foreach (var r in references)
            {
                // A scene object takes priority over a script path on the same reference. Its line
                // is written only when the registry gives an id; otherwise a warning is logged and
                // the entry is skipped.
                if (r.gameObject != null)
                {
                    string relPath = KnowledgeFactory.GetObjectRegistryId(r.gameObject, registry);
                    if (!string.IsNullOrEmpty(relPath))
                    {
                        mdContent += StringTable.Ci() + relPath + StringTable.Pj() + r.gameObject.name + StringTable.bZ();
                    }
                    else
                    {
                        Logger.LogUnityWarning(StringTable.QB() + r.gameObject.name + StringTable.Qb());
                    }
                }
                else if (!string.IsNullOrEmpty(r.scriptPath))
                {
                    string scriptName = Path.GetFileName(r.scriptPath);
                    // Script lines are appended whatever the registry returns for the id. Each
                    // line is Ci + id + Pj + file name + bZ.
                    string relPath = KnowledgeFactory.GetFileRegistryId(r.scriptPath, registry);
                    mdContent += StringTable.Ci() + relPath + StringTable.Pj() + scriptName + StringTable.bZ();
                }
                else
                {
                    // An entry with neither an object nor a script path only produces a warning.
                    Logger.LogUnityWarning(StringTable.QC());
                }
            }
            return mdContent;
        }

        /// <summary>
        /// Collecte les chemins normalisés des scripts référencés.
        /// </summary>
        internal static System.Collections.Generic.List<string> CollectScriptNames(System.Collections.Generic.List<global::ElvoLia.UI.TicketReference> references)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            // A null or empty list gives an empty list. Order is preserved and duplicates are
            // kept.
            if (references == null || references.Count == 0) return list;

            foreach (var r in references)
            {
                // Only references with a script path are collected, whether or not they also carry
                // a scene object.
                if (!string.IsNullOrEmpty(r.scriptPath))
                {
                    string rel = AssetPathManager.NormalizeSlashes(r.scriptPath);
                    list.Add(rel);
                }
            }
            return list;
        }

        internal static string GetModeLabel(int branchOption)
        {
            // Values outside 0 to 2 fall back to the same label as 0.
            switch (branchOption)
            {
                case 0:
                    return StringTable.Qc();
                case 1:
                    return StringTable.QD();
                case 2:
                    return StringTable.Qd();
                default:
                    return StringTable.Qc();
            }
        }

        internal static string GetModeSymbol(int branchOption)
        {
            // Like GetModeLabel, any value outside 0 to 2 gives the symbol for 0.
            switch (branchOption)
            {
                case 0:
                    return StringTable.QE();
                case 1:
                    return StringTable.Qe();
                case 2:
                    return StringTable.QF();
                default:
                    return StringTable.QE();
            }
        }

        internal static string ReplaceLegacyTokens(string s)
        {
            // s must be non-null. The six replacements run in order, each on the result of the
            // previous one, and the Contains checks only skip work when a token is absent.
            if (s.Contains(StringTable.Qf()))
            {
                s = s.Replace(StringTable.Qf(), StringTable.QG());
            }
            if (s.Contains(StringTable.Qg()))
            {
                s = s.Replace(StringTable.Qg(), StringTable.QH());
            }
            if (s.Contains(StringTable.Qh()))
            {
                s = s.Replace(StringTable.Qh(), StringTable.QI());
            }
            if (s.Contains(StringTable.Qi()))
            {
                s = s.Replace(StringTable.Qi(), StringTable.QJ());
            }
            if (s.Contains(StringTable.Qj()))
            {
                s = s.Replace(StringTable.Qj(), StringTable.QK());
            }
            if (s.Contains(StringTable.Qk()))
            {
                s = s.Replace(StringTable.Qk(), StringTable.QL());
            }
            return s;
        }

        internal static string RewriteBlockItems(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;

            // The target header is cleaned the same way ParseSections cleans headers, so the
            // comparison below matches cleaned names.
            string key = ExtractCommentBody(GlobalState.Text76);
            CommentBlock targets = ParseSections(s).FirstOrDefault(delegate (CommentBlock block)
            {
                return string.Equals(block.GetHeader(), key, StringComparison.OrdinalIgnoreCase);
            });
            // Text without that section is returned unchanged.
            if (targets == null) return s;

            string[] lines = targets.GetBody().Split('\n');
            System.Collections.Generic.List<string> newLines = new System.Collections.Generic.List<string>();
            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                string[] parts = line.Split(':');
                // Blank lines were dropped above. Lines with no ':' or with more than one are
                // kept, trimmed, as they are.
                if (parts.Length != 2)
                {
                    newLines.Add(line.Trim());
                    continue;
                }

                string name = parts[0].Trim();
                // Only comma-separated items ending with CH are kept, compared ignoring case.
                // Example: "name: a, b, c", where only a and c end with CH, becomes "name" + Ch +
                // "a" + CI + "c".
                System.Collections.Generic.List<string> exts = parts[1].Split(',')
                    .Select(e => e.Trim())
                    .Where(e => e.EndsWith(StringTable.CH(), StringComparison.OrdinalIgnoreCase))
                    .ToList();

                if (exts.Any())
                {
                    newLines.Add(name + StringTable.Ch() + string.Join(StringTable.CI(), exts));
                }
                else
                {
                    // When no item survives, the line becomes the name followed by Ql.
                    newLines.Add(name + StringTable.Ql());
                }
            }

            string processedContent = string.Join(StringTable.bZ(), newLines);
            // The DG separator is used if the text already contains it, otherwise bZ. The whole
            // result is then trimmed.
            string sep = s.Contains(StringTable.DG(), StringComparison.Ordinal) ? StringTable.DG() : StringTable.bZ();
            // The header line and the text before it come from the prefix up to contentStart, the
            // rebuilt body replaces the old content, and everything from the next header onward is
            // kept.
            return (s.Substring(0, targets.GetContentStart()) + processedContent + sep + s.Substring(targets.GetEnd())).Trim();
        }

        internal static string AdjustAsteriskEmphasis(string s)
        {
            // s must be non-null. Both separators split lines, and lines are rejoined with
            // Environment.NewLine, so the line endings become the platform's.
            string[] lines = s.Split(new string[] { StringTable.DG(), StringTable.bZ() }, System.StringSplitOptions.None);
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            foreach (string raw in lines)
            {
                int leadingAsterisks = 0;
                while (leadingAsterisks < raw.Length && raw[leadingAsterisks] == '*')
                {
                    leadingAsterisks++;
                }

                if (leadingAsterisks > 0)
                {
                    int trailingAsterisks = 0;
                    // Trailing asterisks are counted only beyond the leading run, so the two runs
                    // never overlap.
                    for (int i = raw.Length - 1; i >= leadingAsterisks && raw[i] == '*'; i--)
                    {
                        trailingAsterisks++;
                    }

                    string middle = raw.Substring(leadingAsterisks, raw.Length - leadingAsterisks - trailingAsterisks);
                    // Both runs grow by one asterisk. "**bold**" becomes "***bold***", "* item"
                    // becomes "** item*", and a line of just "*" becomes "***".
                    string normalized = new string('*', leadingAsterisks + 1) + middle + new string('*', trailingAsterisks + 1);
                    list.Add(normalized);
                }
                else
                {
                    list.Add(raw);
                }
            }

            return string.Join(Environment.NewLine, list);
        }

        internal static string NumberMarkedLines(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;

            string[] raw = s.Split(new string[] { StringTable.DG(), StringTable.bZ() }, System.StringSplitOptions.None);
            // Numbering begins at 7 and advances only on lines that match, so the first marked
            // line gets 7, the second 8, and so on.
            int index = 7;

            for (int i = 0; i < raw.Length; i++)
            {
                string trimmedLine = raw[i].Trim();
                // A trimmed line of at least four characters that starts and ends with pe is
                // replaced by QM formatted with {0} as the inner text and {1} as the running
                // number. Other lines keep their original text, including indentation.
                if (trimmedLine.Length >= 4 && trimmedLine.StartsWith(StringTable.pe()) && trimmedLine.EndsWith(StringTable.pe()))
                {
                    string inner = trimmedLine.Substring(2, trimmedLine.Length - 4).Trim();
                    raw[i] = string.Format(StringTable.QM(), inner, index);
                    index++;
                }
            }

            return string.Join(Environment.NewLine, raw);
        }

        internal static System.Collections.Generic.List<string> ExtractCandidateNames(string s)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            if (string.IsNullOrWhiteSpace(s)) return result;

            // Noise is stripped first, then the alternative separators become ASCII commas, then
            // Qm matches are deleted, so the comma split below sees the fully cleaned text.
            string cleaned = System.Text.RegularExpressions.Regex.Replace(NormalizeSeparators(StripNoise(s)), StringTable.Qm(), string.Empty);
            string[] parts = cleaned.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            System.Text.RegularExpressions.Regex namePattern = new System.Text.RegularExpressions.Regex(StringTable.QN(), System.Text.RegularExpressions.RegexOptions.Compiled);
            foreach (string part in parts)
            {
                // Parts are tested untrimmed against QN, so whether surrounding spaces prevent a
                // match depends on that pattern.
                if (namePattern.IsMatch(part))
                {
                    result.Add(part);
                }
                // The check comes after adding, so at most 100 names are returned.
                if (result.Count >= 100) break;
            }

            return result;
        }

        internal static System.Collections.Generic.List<string> ExtractFilteredItems(string s)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            if (string.IsNullOrWhiteSpace(s)) return result;

            // Qn matches are replaced with Qa rather than deleted, which can change where the
            // comma split falls.
            string cleaned = System.Text.RegularExpressions.Regex.Replace(NormalizeSeparators(StripNoise(s)), StringTable.Qn(), StringTable.Qa());
            string[] parts = cleaned.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                // Each trimmed part is kept unless it is empty, contains n(), or holds any control
                // character. There is no cap on the count.
                if (!string.IsNullOrEmpty(p) && !p.Contains(StringTable.n()) && !p.Any(char.IsControl))
                {
                    result.Add(p);
                }
            }

            return result;
        }

        private static string StripNoise(string s)
        {
            // The three passes run in a fixed order. QO runs with Singleline, so it can span
            // lines, and then Qo and QP run with Multiline, so their anchors apply to each line.
            return System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(System.Text.RegularExpressions.Regex.Replace(s, StringTable.QO(), string.Empty, System.Text.RegularExpressions.RegexOptions.Singleline), StringTable.Qo(), string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline), StringTable.QP(), string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
        }

        private static string NormalizeSeparators(string s)
        {
            // Five comma-like or bracket characters outside ASCII are mapped to ',' so that the
            // later comma split treats them as separators.
            char[] seps = new char[] { '，', '、', '‚', '﴾', '﴿' };
            System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (seps.Contains(c))
                {
                    sb.Append(',');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        internal static string SimplifyEnumReferences(string line, System.Type enumType)
        {
            // A line that, once trimmed, exactly equals one of the twelve tokens is replaced
            // entirely by oG. The qualifier stripping below then runs on that replacement.
            foreach (string tok in new List<string> { StringTable.Qp(), StringTable.QQ(), StringTable.Qq(), StringTable.QR(), StringTable.Qr(), StringTable.QS(), StringTable.Qs(), StringTable.QT(), StringTable.Qt(), StringTable.QU(), StringTable.Qu(), StringTable.QV() })
            {
                if (string.Equals(line.Trim(), tok))
                {
                    line = StringTable.oG();
                    break;
                }
            }

            // enumType must be an enum type, since Enum.GetNames throws otherwise. Both the short
            // name and the full name, each followed by HP, are removed in front of every member
            // name.
            foreach (string name in Enum.GetNames(enumType))
            {
                line = line.Replace(enumType.Name + StringTable.HP() + name, name);
                line = line.Replace(enumType.FullName + StringTable.HP() + name, name);
            }

            // For flag-style lists, each part is trimmed, a leading qualifier is stripped, and the
            // parts are rejoined with hf.
            if (line.Contains('|'))
            {
                string[] splits = line.Split('|');
                for (int i = 0; i < splits.Length; i++)
                {
                    string t = splits[i].Trim();
                    if (t.StartsWith(enumType.Name + StringTable.HP()))
                    {
                        splits[i] = t.Substring(enumType.Name.Length + 1);
                    }
                    else if (t.StartsWith(enumType.FullName + StringTable.HP()))
                    {
                        splits[i] = t.Substring(enumType.FullName.Length + 1);
                    }
                    else
                    {
                        splits[i] = t;
                    }
                }
                line = string.Join(StringTable.hf(), splits);
            }

            return line.Trim();
        }

        internal static string TruncateWithSuffix(string s, int limit, string cutMessage)
        {
            // s must be non-null. Text within the limit is returned unchanged.
            if (s.Length <= limit)
            {
                return s;
            }

            if (limit <= cutMessage.Length)
            {
                // When the suffix cannot fit, only the first limit characters of the suffix are
                // returned.
                return cutMessage.Substring(0, limit);
            }

            int maxAvailable = limit - cutMessage.Length;
            // The cut goes just before the last single quote found at or before index budget-1,
            // which excludes the quote. Example: limit 20 and a 5-character suffix give a budget
            // of 15. A quote at 9 yields s[0..9) plus the suffix, 14 characters; with no quote the
            // result is s[0..15) plus the suffix, exactly 20.
            int lastQuoteIdx = s.LastIndexOf('\'', maxAvailable - 1);
            int finalIdx = (lastQuoteIdx >= 0) ? lastQuoteIdx : maxAvailable;

            return s.Substring(0, finalIdx) + cutMessage;
        }

        internal static string NormalizeBlankLines(string raw)
        {
            int originalLength = raw.Length;
            // Several leading line-break characters collapse to one Environment.NewLine, while a
            // single one is dropped. A leading "\r\n" counts as two characters, so it is replaced
            // by one NewLine.
            string trimmed = raw.TrimStart('\n', '\r');

            if (originalLength - trimmed.Length > 1)
            {
                trimmed = Environment.NewLine + trimmed;
            }

            originalLength = trimmed.Length;

            // The trailing edge uses the same rule. "\n\n\ntext\n" becomes NewLine + "text",
            // because only one trailing break was present.
            string trimmedEnd = trimmed.TrimEnd('\n', '\r');

            if (originalLength - trimmedEnd.Length > 1)
            {
                trimmedEnd = trimmedEnd + Environment.NewLine;
            }

            return trimmedEnd;
        }

        internal static bool IsHexDigit(char c)
        {
            // Accepts only the ASCII digits and letters a to f in either case.
            // StripTrailingComment uses it to measure a colour code after '#'.
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }
    }
}
