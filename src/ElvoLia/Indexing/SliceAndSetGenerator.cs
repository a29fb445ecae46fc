/*
 * Defines the serializable models behind code indexing. A SliceSet groups the code slices of one
 * class in a script together with its usings, line markers and snapshot pointer, and each Slice
 * pairs a symbol with an inclusive line span and its code. ScriptNode records a script's class,
 * usings, exposed fields, methods and referenced scripts, and each MethodInfo lists calls,
 * accesses and event listeners. JSON constructors replace null lists with empty ones, and copy
 * constructors build new lists and copy nested slices, symbols and methods through their own copy
 * constructors. ScriptNode.Merge unions another node into this one and hands same-named methods to
 * MethodInfo.MergeFrom.
 */
using System;
using System.Collections.Generic;
using TicketProcessing;
using Logger = TicketProcessing.Logger;
using Common;
using Localization;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using ClassDeclarationSyntax = Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax;
using MethodDeclarationSyntax = Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax;
using UnityEngine;
using App.AssetPaths;
using System.Linq;
using ElvoLia.Indexing;
using Newtonsoft.Json;
using Microsoft.CodeAnalysis.CSharp;

namespace ElvoLia.Indexing
{
    /// <summary>
    /// Serialized through private raw name fields so the JSON keeps names as given, while the
    /// ScriptName and ClassName properties normalize them on read.
    /// </summary>
    [Serializable]
    internal class SliceSet
    {
        [JsonProperty("ScriptName"), SerializeField] private string _scriptNameRaw;
        [JsonIgnore] internal string ScriptName
        {
            // Normalizes through AssetPathManager.AddExtension only on read; a null or empty raw
            // value yields string.Empty and skips that call.
            get => !string.IsNullOrEmpty(_scriptNameRaw) ? AssetPathManager.AddExtension(_scriptNameRaw) : string.Empty;
            set => _scriptNameRaw = value;
        }
        [JsonProperty("LocalPath"), SerializeField] internal string LocalPath;
        [JsonProperty("ClassName"), SerializeField] private string _classNameRaw;
        [JsonIgnore] internal string ClassName
        {
            // Reads go through AssetPathManager.StripExtension; a null or empty raw value gives
            // string.Empty without calling it.
            get => !string.IsNullOrEmpty(_classNameRaw) ? AssetPathManager.StripExtension(_classNameRaw) : string.Empty;
            set => _classNameRaw = value;
        }
        /// <summary>
        /// A struct, so it is copied by value and holds all-zero markers when no constructor sets
        /// it.
        /// </summary>
        [JsonProperty("ImportantLines"), SerializeField] internal LineMarkers ImportantLines;
        [JsonProperty("Slices"), SerializeField] internal List<Slice> ExposedSlices = new List<Slice>();
        [JsonProperty("Usings"), SerializeField] internal List<string> ExposedUsings = new List<string>();
        /// <summary>
        /// Null from the initializer; every constructor replaces it with a pointer except the copy
        /// constructor given a null source.
        /// </summary>
        [JsonProperty("SliceSetPointer"), SerializeField] internal ClassSnapshotsPointer SliceSetPointer = null;

        /// <summary>
        /// A null pointer is swapped for a new one, but the names are then set to an empty script
        /// name and a null class name instead of being read from it. IsValid therefore fails until
        /// the names are set.
        /// </summary>
        internal SliceSet(ClassSnapshotsPointer slicePointer)
        {
            SliceSetPointer = slicePointer ?? new ClassSnapshotsPointer();
            _scriptNameRaw = slicePointer != null ? SliceSetPointer.ScriptName : string.Empty;
            _classNameRaw = slicePointer != null ? slicePointer.ClassName : null;
        }

        /// <summary>
        /// Same as the pointer-only constructor, plus the given line markers.
        /// </summary>
        internal SliceSet(ClassSnapshotsPointer slicePointer, LineMarkers importantLines)
        {
            SliceSetPointer = slicePointer ?? new ClassSnapshotsPointer();
            _scriptNameRaw = slicePointer != null ? SliceSetPointer.ScriptName : string.Empty;
            _classNameRaw = slicePointer != null ? slicePointer.ClassName : null;
            ImportantLines = importantLines;
        }

        /// <summary>
        /// Missing Slices, Usings or SliceSetPointer become empty lists or a new pointer, so later
        /// code can iterate them without null checks.
        /// </summary>
        [JsonConstructor]
        internal SliceSet(
            [JsonProperty("ScriptName")] string scriptName,
            [JsonProperty("LocalPath")] string localPath,
            [JsonProperty("ClassName")] string className,
            [JsonProperty("ImportantLines")] LineMarkers importantLines,
            [JsonProperty("Slices")] List<Slice> exposedSlices,
            [JsonProperty("Usings")] List<string> usings,
            [JsonProperty("SliceSetPointer")] ClassSnapshotsPointer sliceSetPointer)
        {
            _scriptNameRaw = scriptName;
            LocalPath = localPath;
            _classNameRaw = className;
            ImportantLines = importantLines;
            ExposedSlices = exposedSlices ?? new List<Slice>();
            ExposedUsings = usings ?? new List<string>();
            SliceSetPointer = sliceSetPointer ?? new ClassSnapshotsPointer();
        }

        /// <summary>
        /// A null source returns early, leaving empty slice and using lists and a null
        /// SliceSetPointer from the field initializers.
        /// </summary>
        internal SliceSet(SliceSet other)
        {
            if (other == null)
                return;

            _scriptNameRaw = other._scriptNameRaw;
            LocalPath = other.LocalPath;
            _classNameRaw = other._classNameRaw;
            ImportantLines = other.ImportantLines;
            
            if (other.ExposedSlices != null)
            {
                // Each slice is copied through Slice's copy constructor, so edits to the copy do
                // not reach the source; a null entry would throw there, because that constructor
                // reads its span unchecked.
                foreach (Slice slice in other.ExposedSlices)
                {
                    ExposedSlices.Add(new Slice(slice));
                }
            }
            
            SliceSetPointer = new ClassSnapshotsPointer(other.SliceSetPointer);
            ExposedUsings = other.ExposedUsings != null ? new List<string>(other.ExposedUsings) : new List<string>();
        }

        /// <summary>
        /// Sorts existing slices by FirstLine. New slices (IsNew=true) keep their positions and are not included in sorting.
        /// </summary>
        internal void ReorderSlices()
        {
            if (ExposedSlices == null || ExposedSlices.Count == 0)
                return;

            List<Slice> newSlices = ExposedSlices.Where(s => s.IsNew).ToList();
            // Existing slices are sorted by FirstLine ascending; OrderBy is stable, so equal first
            // lines keep their current relative order.
            List<Slice> existingSlices = ExposedSlices.Where(s => !s.IsNew).OrderBy(s => s.FirstLine).ToList();

            var sortedList = new List<Slice>();
            int existingIndex = 0;

            // Walks the old positions: each new slice stays at its index, and each slot held by an
            // existing slice takes the next sorted one. For example, [A(30), N, B(10)] becomes
            // [B(10), N, A(30)].
            for (int i = 0; i < ExposedSlices.Count; i++)
            {
                if (ExposedSlices[i].IsNew)
                {
                    sortedList.Add(ExposedSlices[i]);
                }
                else
                {
                    if (existingIndex < existingSlices.Count)
                    {
                        sortedList.Add(existingSlices[existingIndex]);
                        existingIndex++;
                    }
                }
            }

            ExposedSlices = sortedList;
        }

        /// <summary>
        /// Reviews slice documentation input for completeness and correctness
        /// </summary>
        internal bool IsValid()
        {
            // Checks run in order and stop at the first failure: script name, then class name,
            // then at least one slice.
            if (string.IsNullOrEmpty(ScriptName))
            {
                return false;
            }
            else if (string.IsNullOrEmpty(ClassName))
            {
                return false;   
            }
            else if (ExposedSlices == null || ExposedSlices.Count == 0)
            {
                return false;
            }
            else
            {
                // Slices that fail their own Validate are only logged at detail level; they do not
                // make the set invalid, so a set with bad slices still returns true here.
                foreach (Slice slice in ExposedSlices)
                {
                    if (!slice.Validate())
                    {
                        Logger.LogDetail($"{StringTable.ld()}{slice.ToLogText()}{StringTable.lE()}");
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Checks that slice documentation is ready for archive.
        /// </summary>
        internal bool Validate(AssetPathManager pathManager)
        {
            if (!IsValid())
            {
                return false;
            }

            // Validate adds a check that the script exists through the path manager, looked up by
            // the normalized ScriptName; a miss is logged as a Unity error.
            if (!pathManager.HasFile(ScriptName, null))
            {
                Logger.LogUnityError(StringTable.le() + ScriptName + StringTable.lF() + GlobalState.Text08 + StringTable.HP());
                return false;
            }

            if (ExposedSlices == null || ExposedSlices.Count == 0)
            {
                Logger.LogUnityError(StringTable.lf());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a description of the set followed by each slice and its code.
        /// </summary>
        internal string BuildReport()
        {
            // Starts from StringTable.o() and appends one formatted block per slice, passing the
            // slice itself (rendered by its ToString) and its code to the format.
            string result = StringTable.o();

            foreach (Slice slice in ExposedSlices)
            {
                result += string.Format(StringTable.lG(), slice, slice.Code);
            }

            // The set summary comes first, separated from the slice blocks by StringTable.bZ().
            return $"{ToString()}{StringTable.bZ()}{result}";
        }

        public override string ToString()
        {
            // Reads ExposedSlices.Count directly; every constructor and ReorderSlices leave the
            // list non-null.
            return string.Format(StringTable.lg(), ScriptName, ClassName, ExposedSlices.Count);
        }
    }

    /// <summary>
    /// Represents a slice of code with its symbol reference and code content.
    /// </summary>
    [Serializable]
    internal class Slice
    {
        [JsonProperty("SymbolID"), SerializeField] internal ReadSymbol SymbolID = new ReadSymbol();
        /// <summary>
        /// x is the first line and y the last, both inclusive; a span with both values negative
        /// marks a new slice.
        /// </summary>
        [JsonProperty("SliceSpan"), SerializeField] internal Vector2Int SliceSpan = new Vector2Int(0, 0);
        [JsonProperty("Code"), SerializeField] internal string Code = string.Empty;
        [JsonIgnore] internal int FirstLine { get => SliceSpan.x; }
        [JsonIgnore] internal int LastLine { get => SliceSpan.y; }
        /// <summary>
        /// An inclusive count: span (5, 9) gives 9 - 5 + 1 = 5 lines, and a new slice's (-1, -1)
        /// gives 1.
        /// </summary>
        [JsonIgnore] internal int Length { get => LastLine - FirstLine + 1; }

        /// <summary>
        /// A new slice is defined as (-1, -1) in the SliceSpan property.
        /// </summary>
        internal bool IsNew => SliceSpan.x < 0 && SliceSpan.y < 0;

        /// <summary>
        /// Defaults to span (0, 0), which is not new, so Validate fails on the empty code until
        /// Code is filled.
        /// </summary>
        internal Slice()
        {
            SliceSpan = new Vector2Int(0, 0);
            Code = string.Empty;
            SymbolID = new ReadSymbol();
        }

        /// <summary>
        /// A null symbol from JSON is replaced by an empty ReadSymbol, so ToString can read
        /// SymbolID.
        /// </summary>
        [JsonConstructor]
        internal Slice(
            [JsonProperty("SliceSpan")] Vector2Int sliceSpan,
            [JsonProperty("Code")] string code,
            [JsonProperty("SymbolID")] ReadSymbol symbolID)
        {
            SliceSpan = sliceSpan;
            Code = code;
            SymbolID = symbolID ?? new ReadSymbol();
        }

        /// <summary>
        /// The source must not be null, since its span is read without a check; the symbol is
        /// copied deeply, and a null symbol stays null.
        /// </summary>
        internal Slice(Slice other)
        {
            SliceSpan = new Vector2Int(other.SliceSpan.x, other.SliceSpan.y);
            Code = other.Code;
            SymbolID = other.SymbolID != null ? new ReadSymbol(other.SymbolID) : null;
        }

        /// <summary>
        /// Verifies the slice information before archiving.
        /// </summary>
        internal bool Validate()
        {
            // New slices pass without span or code checks, even when their code is empty.
            if (IsNew)
            {
                return true;
            }

            // Rejects any negative bound and any reversed span, such as (7, 3) or (-1, 4); a
            // single-line span such as (4, 4) passes.
            if (SliceSpan.x < 0 || SliceSpan.y < 0 || SliceSpan.x > SliceSpan.y)
            {
                Logger.LogUnityError(string.Format(StringTable.lH(), this.SliceSpan));
                return false;
            }

            if (string.IsNullOrEmpty(Code))
            {
                Logger.LogUnityError(StringTable.lh());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the slice description followed by its code.
        /// </summary>
        internal string ToLogText()
        {
            return $"{ToString()}{StringTable.bZ()}{Code}";
        }

        public override string ToString()
        {
            string symType = SymbolID.SymType == 1 ? StringTable.Lx() : StringTable.o();
            string state = IsNew ? StringTable.lI() : StringTable.o();
            // A named symbol is wrapped in StringTable.hc() on both sides, with the type 1 suffix
            // inside; an unnamed one contributes StringTable.o().
            string name = !string.IsNullOrEmpty(SymbolID.Name) ? $"{StringTable.hc()}{SymbolID.Name}{symType}{StringTable.hc()}" : StringTable.o();

            return string.Format(StringTable.li(),
                name, state, SliceSpan.x, SliceSpan.y);
        }
    }

    /// <summary>
    /// Represents a script node with its class and method information.
    /// </summary>
    [Serializable]
    internal class ScriptNode
    {
        [JsonProperty("scriptName"), SerializeField] internal string scriptName;
        [JsonProperty("ScriptPath"), SerializeField] internal string scriptPath;
        [JsonProperty("class"), SerializeField] internal string @class;
        [JsonProperty("isMonoBehaviour"), SerializeField] internal bool isMonoBehaviour;
        [JsonProperty("usings"), SerializeField] internal List<string> usings = new List<string>();
        [JsonProperty("exposedFields"), SerializeField] internal List<string> exposedFields = new List<string>();
        [JsonProperty("methods"), SerializeField] internal List<MethodInfo> methods = new List<MethodInfo>();
        [JsonProperty("referencedScripts"), SerializeField] internal List<string> referencedScripts = new List<string>();

        internal ScriptNode() { }

        /// <summary>
        /// Copies each list so the copy and the source can be merged or edited independently; null
        /// method entries stay null, and a null source leaves empty lists.
        /// </summary>
        internal ScriptNode(ScriptNode other)
        {
            if (other == null)
                return;

            scriptName = other.scriptName;
            scriptPath = other.scriptPath;
            @class = other.@class;
            isMonoBehaviour = other.isMonoBehaviour;
            usings = other.usings != null ? new List<string>(other.usings) : new List<string>();
            exposedFields = other.exposedFields != null ? new List<string>(other.exposedFields) : new List<string>();
            methods = other.methods != null ? other.methods.Select(m => m != null ? new MethodInfo(m) : null).ToList() : new List<MethodInfo>();
            referencedScripts = other.referencedScripts != null ? new List<string>(other.referencedScripts) : new List<string>();
        }

        /// <summary>
        /// Null lists from JSON become empty ones, which Merge relies on when it adds to this
        /// node's lists.
        /// </summary>
        [JsonConstructor]
        internal ScriptNode(
            [JsonProperty("scriptName")] string scriptName,
            [JsonProperty("ScriptPath")] string scriptPath,
            [JsonProperty("class")] string @class,
            [JsonProperty("isMonoBehaviour")] bool isMonoBehaviour,
            [JsonProperty("usings")] List<string> usings,
            [JsonProperty("exposedFields")] List<string> exposedFields,
            [JsonProperty("methods")] List<MethodInfo> methods,
            [JsonProperty("referencedScripts")] List<string> referencedScripts)
        {
            this.scriptName = scriptName;
            this.scriptPath = scriptPath;
            this.@class = @class;
            this.isMonoBehaviour = isMonoBehaviour;
            this.usings = usings ?? new List<string>();
            this.exposedFields = exposedFields ?? new List<string>();
            this.methods = methods ?? new List<MethodInfo>();
            this.referencedScripts = referencedScripts ?? new List<string>();
        }

        /// <summary>
        /// Returns string.Empty for a null or empty list; otherwise returns the usings joined with
        /// StringTable.bZ() between them.
        /// </summary>
        internal string JoinUsings()
        {
            if (usings == null || usings.Count == 0)
                return string.Empty;

            return string.Join(StringTable.bZ(), usings);
        }

        /// <summary>
        /// Mutates and returns this node, so calls can be chained; a null source is logged as a
        /// note and changes nothing.
        /// </summary>
        internal ScriptNode Merge(ScriptNode other)
        {
            if (other == null)
            {
                Logger.LogNote(StringTable.lJ());
                return this;
            }

            // Each list becomes a union that keeps this node's order and appends unseen source
            // entries. For example, usings [A, B] merged with [B, C] become [A, B, C]; duplicates
            // already in this node stay.
            if (other.usings != null)
            {
                foreach (string u in other.usings)
                {
                    if (!usings.Contains(u))
                        usings.Add(u);
                }
            }

            if (other.exposedFields != null)
            {
                foreach (string f in other.exposedFields)
                {
                    if (!exposedFields.Contains(f))
                        exposedFields.Add(f);
                }
            }

            if (other.methods != null)
            {
                // Methods already in this node are enriched; those only in the source are copied in.
                foreach (MethodInfo m in other.methods.ToList())
                {
                    // Names match by ordinal comparison, so Update and update count as different
                    // methods; only the first method with a matching name is enriched.
                    int i = methods.FindIndex(x => string.Equals(x.name, m.name, StringComparison.Ordinal));
                    // MergeFrom returns the same instance, so this assignment keeps the element in
                    // place.
                    if (i != -1)
                        methods[i] = methods[i].MergeFrom(m);
                    else
                        methods.Add(new MethodInfo(m));
                }
            }

            if (other.referencedScripts != null)
            {
                foreach (string r in other.referencedScripts)
                {
                    if (!referencedScripts.Contains(r))
                        referencedScripts.Add(r);
                }
            }

            return this;
        }
    }

    /// <summary>
    /// Holds a method name with three string lists of calls, accesses and event listeners.
    /// </summary>
    [Serializable]
    internal class MethodInfo
    {
        [JsonProperty("name"), SerializeField] internal string name;
        [JsonProperty("calls"), SerializeField] internal List<string> calls = new List<string>();
        [JsonProperty("accesses"), SerializeField] internal List<string> accesses = new List<string>();
        [JsonProperty("event_listeners"), SerializeField] internal List<string> event_listeners = new List<string>();

        internal MethodInfo() { }

        /// <summary>
        /// A null source leaves name null and the three lists empty; otherwise each list is copied,
        /// so later merges do not touch the source.
        /// </summary>
        internal MethodInfo(MethodInfo other)
        {
            if (other == null)
                return;

            name = other.name;
            calls = other.calls != null ? new List<string>(other.calls) : new List<string>();
            accesses = other.accesses != null ? new List<string>(other.accesses) : new List<string>();
            event_listeners = other.event_listeners != null ? new List<string>(other.event_listeners) : new List<string>();
        }

        [JsonConstructor]
        internal MethodInfo(
            [JsonProperty("name")] string name,
            [JsonProperty("calls")] List<string> calls,
            [JsonProperty("accesses")] List<string> accesses,
            [JsonProperty("event_listeners")] List<string> event_listeners)
        {
            this.name = name;
            this.calls = calls ?? new List<string>();
            this.accesses = accesses ?? new List<string>();
            this.event_listeners = event_listeners ?? new List<string>();
        }

        /// <summary>
        /// First replaces any null list on this instance, logging a detail only when the accesses
        /// list is missing. Then, if the two names are ordinally equal, it unions the source lists
        /// in. With different names nothing is merged, yet the null lists are still replaced.
        /// </summary>
        internal MethodInfo MergeFrom(MethodInfo other)
        {
            if (other == null)
            {
                Logger.LogNote(StringTable.lj());
                return this;
            }
            if (calls == null)
                calls = new List<string>();
            if (accesses == null)
            {
                Logger.LogDetail(StringTable.lK() + name + StringTable.HP());
                accesses = new List<string>();
            }
            if (event_listeners == null)
                event_listeners = new List<string>();
            if (string.Equals(name, other.name, StringComparison.Ordinal))
            {
                // Each union appends only entries not already present and keeps the existing
                // order: calls [Start] merged with [Start, Spawn] become [Start, Spawn].
                if (other.calls != null)
                {
                    foreach (string c in other.calls)
                    {
                        if (!calls.Contains(c))
                            calls.Add(c);
                    }
                }
                if (other.accesses != null)
                {
                    foreach (string a in other.accesses)
                    {
                        if (!accesses.Contains(a))
                            accesses.Add(a);
                    }
                }
                if (other.event_listeners != null)
                {
                    foreach (string e in other.event_listeners)
                    {
                        if (!event_listeners.Contains(e))
                            event_listeners.Add(e);
                    }
                }
            }

            // Returns this instance, which ScriptNode.Merge stores back into its list.
            return this;
        }
    }
}
