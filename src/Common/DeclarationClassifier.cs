/*
 * Classifies a snippet of C# source into an integer kind using only text scanning, and returns -1
 * for blank or unrecognized input. ClassifyDeclaration first masks comments, string literals and
 * char literals through the StripCommentsAndStrings state machine, so braces, semicolons or '='
 * inside them cannot shift the result. It then removes what frontSpanRegex matches and cuts a
 * header at the first '{', ';' or Li() token. The header is tested against the kind regexes in a
 * fixed order. Only when none matches do the token position, parentheses, braces, '=' and ';' pick
 * the kind. All shared state is static read-only regexes, so one call does not depend on another.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Localization;

namespace Common
{
    /// <summary>
    /// Analyzes C# code using purely text-based methods (RegEx/String manipulation).
    /// Uses a finite state machine to sanitize code (remove comments/strings)
    /// before applying a decision tree to determine structure.
    /// </summary>
    internal static class DeclarationClassifier
    {
        /// <summary>
        /// Regex fragment matching zero or more of the listed keywords, each as a whole word (\b)
        /// followed by whitespace; for example "public static " matches, but "publicstatic" does
        /// not match as a keyword run.
        /// </summary>
        private const string modifiers = @"(?:(?:\b(?:public|protected|internal|private|static|abstract|sealed|partial|unsafe|ref|readonly|volatile|new|file|virtual|override)\b)\s+)*";

        // =========================================================
        // PUBLIC ENTRY POINT
        // =========================================================

        internal static int ClassifyDeclaration(string code)
        {
            // Null, empty and whitespace-only input give -1 before any scanning.
            if (string.IsNullOrWhiteSpace(code)) return -1;

            // 1. SANITIZE: Remove comments and strings
            string cleanCode = StripCommentsAndStrings(code);

            // Replace removes every match of frontSpanRegex from the masked text, and Singleline
            // lets '.' span newlines; the Trim keeps surrounding whitespace from counting as code.
            cleanCode = frontSpanRegex.Replace(cleanCode, string.Empty).Trim();

            // When the removed span was all there was, the result is -1.
            if (cleanCode.Length == 0) return -1;

            // The header ends at the first block, statement end or arrow.
            int headerEnd = cleanCode.IndexOfAny(new[] { '{', ';' });
            // Ordinal search for the Li() token over the whole masked code, not just the header;
            // its position is reused later, so a token anywhere still sends the code down the
            // token branch.
            int arrowIndex = cleanCode.IndexOf(StringTable.Li(), StringComparison.Ordinal);
            // The token shortens the header when there is no '{' or ';', or when it comes first:
            // with '{' at 20 and the token at 12, headerEnd becomes 12; with the token at 25,
            // headerEnd stays 20.
            if (headerEnd == -1 || arrowIndex >= 0 && arrowIndex < headerEnd)
            {
                headerEnd = arrowIndex;
            }
            // When none of the three markers is present, headerEnd is -1 here and the whole masked
            // code becomes the header.
            if (headerEnd == -1)
            {
                headerEnd = cleanCode.Length;
            }

            string header = cleanCode.Substring(0, headerEnd);

            // --- Decision Tree ---
            if (headerKind4Regex.IsMatch(header)) return 4;
            // The first match wins, so a header matching several patterns gets the earliest kind
            // in the order 4, 5, 6, 2, 7; reordering these tests changes results.
            if (headerKind5Regex.IsMatch(header)) return 5;
            if (headerKind6Regex.IsMatch(header)) return 6;
            if (headerKind2Regex.IsMatch(header)) return 2;
            if (headerKind7Regex.IsMatch(header)) return 7;

            // The token branch always returns, so the tests after it run only for code without the
            // token.
            if (arrowIndex >= 0)
            {
                // An assignment before the token, as in "x = y" followed by it, gives 0 ahead of
                // any parenthesis test.
                if (HasAssignmentBefore(cleanCode, arrowIndex)) return 0;

                // The search runs backward from the token, so it finds the last '(' before it: for
                // "(a, (b))" followed by the token, openParen is 4 and closeParen is 6, both
                // before the token, giving 1. With no parentheses, or a ')' only after the token,
                // the result is 3.
                int openParen = cleanCode.LastIndexOf('(', arrowIndex);
                int closeParen = openParen >= 0 ? cleanCode.IndexOf(')', openParen + 1) : -1;
                if (openParen >= 0 && closeParen > openParen && closeParen < arrowIndex) return 1;

                return 3;
            }

            // Parentheses count only if '(' comes before the first '=' or ';' of the header. For
            // "int x = Foo();" the header is "int x = Foo()", equalsIndex is 6 and parenOpen is
            // 11, so this is not kind 1; it falls through to 0 via the '=' test.
            int equalsIndex = header.IndexOf('=');
            int semicolonIndex = header.IndexOf(';');
            int stopIndex = int.MaxValue;
            if (equalsIndex >= 0) stopIndex = Math.Min(stopIndex, equalsIndex);
            if (semicolonIndex >= 0) stopIndex = Math.Min(stopIndex, semicolonIndex);

            int parenOpen = header.IndexOf('(');
            // A header with '(' but no later ')' is not kind 1.
            int parenClose = parenOpen >= 0 ? header.IndexOf(')', parenOpen + 1) : -1;
            if (parenOpen >= 0 && parenClose > parenOpen && parenOpen < stopIndex) return 1;

            // At this point any '{' in the masked code, including one after the header, yields 3.
            if (cleanCode.Contains('{') && bodyRegex.IsMatch(cleanCode)) return 3;
            if (cleanCode.Contains('{')) return 3;
            // A '=' or ';' anywhere in the masked code yields 0; code containing none of the
            // tested characters gives -1.
            if (cleanCode.Contains('=') || cleanCode.Contains(';')) return 0;

            return -1;
        }

        // =========================================================
        // STAGE 1: SANITIZATION (Finite State Machine)
        // =========================================================

        private static string StripCommentsAndStrings(string input)
        {
            // Masks comments, string literals and char literals in one left-to-right pass. Normal
            // text is copied unchanged, and every other character is replaced by StringTable.BM()
            // output, with three exceptions: a newline ending a // comment is kept, a doubled
            // quote in a verbatim string emits MT(), and a raw string's closing quotes become
            // spaces. Null or empty input returns an empty string.
            if (string.IsNullOrEmpty(input)) return string.Empty;

            var sb = new StringBuilder(input.Length);
            int i = 0;
            int length = input.Length;
            State state = State.Normal;
            // Number of opening quotes of the current raw string; the same number of quotes is
            // needed to close it.
            int quoteCount = 0; // For triple quote handling

            while (i < length)
            {
                char c = input[i];
                // next is '\0' at the last character, so two-character tests such as "//" fail
                // there instead of reading past the end.
                char next = (i + 1 < length) ? input[i + 1] : '\0';

                switch (state)
                {
                    case State.Normal:
                        // Two-character openers consume both characters, so the second '/' of "//"
                        // cannot start something else.
                        if (c == '/' && next == '/')
                        {
                            state = State.SLComment;
                            sb.Append(StringTable.BM());
                            i += 2;
                        }
                        else if (c == '/' && next == '*')
                        {
                            state = State.MLComment;
                            sb.Append(StringTable.BM());
                            i += 2;
                        }
                        else if (c == '\'')
                        {
                            state = State.Char;
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        else if (c == '"')
                        {
                            // Determine type of string
                            bool isVerbatim = (i > 0 && input[i - 1] == '@');
                            // Only the character right before the quote decides verbatim, and the
                            // '@' itself was already copied in Normal state. CountQuotes measures
                            // the run starting here: 1 or 2 quotes open a regular or verbatim
                            // string (2 being an empty literal that closes on the next step), and
                            // 3 or more open a raw string.
                            int quotes = CountQuotes(input, i);

                            if (quotes >= 3)
                            {
                                state = State.RawString;
                                quoteCount = quotes;
                            }
                            else
                            {
                                state = isVerbatim ? State.Verbatim : State.String;
                            }
                            // Only the first quote is consumed here. The remaining opening quotes
                            // of a raw string form a run shorter than quoteCount, so they are
                            // masked one by one rather than taken for the closing run.
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        else
                        {
                            sb.Append(c);
                            i++;
                        }
                        break;

                    case State.SLComment:
                        // Only a line break ends a // comment, and it is kept so the line
                        // structure after the comment survives; for "\r\n" the '\n' is then copied
                        // in Normal state.
                        if (c == '\n' || c == '\r')
                        {
                            state = State.Normal;
                            sb.Append(c); // Keep newlines
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                        }
                        i++;
                        break;

                    case State.MLComment:
                        if (c == '*' && next == '/')
                        {
                            state = State.Normal;
                            sb.Append(StringTable.BM());
                            i += 2;
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        break;

                    case State.String:
                        // A backslash and the character after it are consumed together and emit a
                        // single BM(), so an escaped quote does not close the string; an unclosed
                        // string masks everything to the end.
                        if (c == '\\')
                        {
                            sb.Append(StringTable.BM());
                            i += 2; // Skip escaped char
                        }
                        else if (c == '"')
                        {
                            state = State.Normal;
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        break;

                    case State.Verbatim:
                        // In a verbatim string a doubled quote is an escaped quote and keeps the
                        // string open; backslashes are ordinary characters here.
                        if (c == '"' && next == '"')
                        {
                            sb.Append(StringTable.MT()); // Escaped ""
                            i += 2;
                        }
                        else if (c == '"')
                        {
                            state = State.Normal;
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        break;

                    case State.RawString:
                        // The string closes on the first run of quoteCount quotes, and that run is
                        // replaced by the same number of spaces.
                        if (CheckRawStringEnd(input, i, quoteCount))
                        {
                            state = State.Normal;
                            sb.Append(new string(' ', quoteCount));
                            i += quoteCount;
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        break;

                    case State.Char:
                        // Char literals use the same escape rule as regular strings, so a
                        // backslash-quote pair inside one stays masked up to the real closing
                        // quote.
                        if (c == '\\')
                        {
                            sb.Append(StringTable.BM());
                            i += 2;
                        }
                        else if (c == '\'')
                        {
                            state = State.Normal;
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        else
                        {
                            sb.Append(StringTable.BM());
                            i++;
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        private static int CountQuotes(string s, int index)
        {
            int count = 0;
            // Counts consecutive '"' from index and stops at the end of input; for the text """x
            // the count at 0 is 3.
            while (index + count < s.Length && s[index + count] == '"')
            {
                count++;
            }
            return count;
        }

        private static bool CheckRawStringEnd(string s, int index, int expectedQuotes)
        {
            // Check if we have at least 'expectedQuotes' quotes
            for (int k = 0; k < expectedQuotes; k++)
            {
                // Reaching the end of input before all expected quotes are found means the string
                // is not closed.
                if (index + k >= s.Length || s[index + k] != '"') return false;
            }
            return true;
        }

        /// <summary>
        /// Checks for a plain assignment '=' (not '==', '=>', '>=' or '&lt;=') before the given index.
        /// </summary>
        private static bool HasAssignmentBefore(string code, int endIndex)
        {
            for (int k = 0; k < endIndex; k++)
            {
                if (code[k] == '=')
                {
                    char after = k + 1 < code.Length ? code[k + 1] : '\0';
                    char before = k - 1 >= 0 ? code[k - 1] : '\0';
                    // Besides the cases in the summary, "!=" is excluded, while compound forms
                    // such as "+=" or "-=" count as assignments: "a != b" gives false, and "x +=
                    // 1" gives true.
                    if (after != '=' && after != '>' && before != '>' && before != '<' && before != '=' && before != '!')
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // =========================================================
        // STAGE 2: RegEx HEAVY LIFTING
        // =========================================================

        static readonly Regex frontSpanRegex = new Regex(StringTable.Mt(), RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// The patterns come from StringTable and are compiled once during type initialization;
        /// precedence is set by the order ClassifyDeclaration tries them, not by this declaration
        /// order.
        /// </summary>
        static readonly Regex headerKind2Regex = new Regex(StringTable.MU(), RegexOptions.Compiled);
        static readonly Regex headerKind6Regex = new Regex(StringTable.Mu(), RegexOptions.Compiled);
        static readonly Regex headerKind5Regex = new Regex(StringTable.MV(), RegexOptions.Compiled);
        static readonly Regex headerKind4Regex = new Regex(StringTable.Mv(), RegexOptions.Compiled);
        static readonly Regex headerKind7Regex = new Regex(StringTable.MW(), RegexOptions.Compiled);
        static readonly Regex bodyRegex = new Regex(StringTable.Mw(), RegexOptions.Compiled);

        /// <summary>
        /// Exactly one state is active at a time; only Normal enters the others, and each of the
        /// others returns only to Normal.
        /// </summary>
        private enum State
        {
            Normal,             // Looking for code and start of comments/strings
            SLComment,          // // comment
            MLComment,          // /* comment */
            String,             // " string "
            Verbatim,           // @" string "
            RawString,          // """ string """
            Char                // ' char '
        }
    }
}
