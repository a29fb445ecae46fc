/*
 * Turns a plain-text description of a particle system into a ParticleSystemModification plus a
 * list of PlannedAsset requests. The text is grouped under module headers and uses "- Name: value"
 * property lines. Parse first folds physical lines into logical lines, joining them until brackets
 * close and a ';' or ':' ends the entry. It then walks those lines once, tracking the current
 * module section. Each property passes through special cases (list entries such as bursts, 3D
 * start axes, custom data streams, noise axes, shape emit-from and asset references) before the
 * generic path, which finds the target field by normalized name through a reflection cache and
 * parses the text into that field's wrapped value type. Assignments are made through
 * SetConditionalValue, which expects each field to hold an object with Enabled and Value fields
 * and marks it enabled as it assigns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ElvoLia.ParticleSystems
{
    internal static class ParticleLLMParser
    {
        /// <summary>
        /// Numbers are parsed with the invariant culture so that "0.5" reads the same on machines
        /// whose locale uses a comma as the decimal separator.
        /// </summary>
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        /// <summary>
        /// Matches an optional sign, optional integer digits, an optional dot, at least one digit
        /// and an optional exponent, so "Random(-2, 3.5e1)" yields the matches -2 and 35 and
        /// ignores the surrounding words and brackets.
        /// </summary>
        private static readonly Regex FloatRegex = new Regex(@"[-+]?\d*\.?\d+(?:[eE][-+]?\d+)?", RegexOptions.Compiled);
        /// <summary>
        /// Per-type map from normalized field names, plus aliases, to FieldInfo; GetFieldLookup
        /// fills an entry the first time a type is looked up and reuses it for every later property
        /// of that type.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, FieldInfo>> FieldLookupCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();

        /// <summary>
        /// Module the parser is currently inside. None means property lines are skipped until a
        /// recognized header appears; TryResolveSection maps header text to a value and
        /// GetSectionTarget maps a value to the matching field of the modification.
        /// </summary>
        [Serializable]
        private enum Section
        {
            None,
            Main,
            Emission,
            Shape,
            VelocityOverLifetime,
            LimitVelocityOverLifetime,
            InheritVelocity,
            LifetimeByEmitterSpeed,
            ForceOverLifetime,
            ColorOverLifetime,
            ColorBySpeed,
            SizeOverLifetime,
            SizeBySpeed,
            RotationOverLifetime,
            RotationBySpeed,
            ExternalForces,
            Noise,
            Collision,
            Trigger,
            SubEmitters,
            TextureSheetAnimation,
            Lights,
            Trails,
            CustomData,
            Renderer
        }

        /// <summary>
        /// One logical line, which may span several physical lines. Indent is the leading
        /// whitespace count of its first physical line, Text keeps the embedded '\n' separators,
        /// and Trimmed is Text without outer whitespace and is what the parser inspects.
        /// </summary>
        private sealed class ParsedLine
        {
            internal int Indent;
            internal string Text;
            internal string Trimmed;
        }

        /// <summary>
        /// Returns an empty modification and an empty asset list for null or blank input rather
        /// than failing. Unknown modules, unknown property names and values that do not parse are
        /// skipped without error, so the result holds only what could be read.
        /// </summary>
        internal static (ParticleSystemModification modification, List<ElvoLia.Parsing.PlannedAsset> plannedAssets) Parse(string input)
        {
            var modification = new ParticleSystemModification();
            var plannedAssets = new List<ElvoLia.Parsing.PlannedAsset>();
            // Holds an EmitFrom value that could not be applied yet, usually because no shape type
            // had been read. It is retried right after a shapeType property is assigned and once
            // more after the loop ends.
            string deferredShapeEmitFrom = null;

            if (string.IsNullOrWhiteSpace(input))
                return (modification, plannedAssets);

            var lines = BuildLogicalLines(input);
            var currentSection = Section.None;

            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (line == null || string.IsNullOrWhiteSpace(line.Trimmed))
                    continue;

                // A header switches the section for the lines that follow. "[Disabled] Noise"
                // selects Noise and sets its enabled flag to false, while "Noise" alone selects it
                // without touching the flag. An unrecognized header name sets None so its
                // properties are ignored instead of landing in the previous module.
                if (TryParseModuleHeader(line.Trimmed, out var moduleName, out var enabled))
                {
                    if (TryResolveSection(moduleName, out var section))
                    {
                        currentSection = section;
                        if (enabled.HasValue)
                            SetModuleEnabled(modification, currentSection, enabled.Value);
                    }
                    else
                    {
                        currentSection = Section.None;
                    }
                    continue;
                }

                // Only lines starting with '-' inside a known section are properties; any other
                // loose text is skipped.
                if (currentSection == Section.None)
                    continue;

                if (!line.Trimmed.StartsWith("-", StringComparison.Ordinal))
                    continue;

                // For "- Start Lifetime: 2;" raw becomes "Start Lifetime: 2;", and the split at
                // the first ':' gives the name "Start Lifetime" and the value "2;". Lines without
                // a ':' carry no property and are dropped.
                var raw = line.Trimmed.Substring(1).Trim();
                int separatorIndex = raw.IndexOf(':');
                if (separatorIndex < 0)
                    continue;

                string propertyName = raw.Substring(0, separatorIndex).Trim();
                string rawValue = raw.Substring(separatorIndex + 1).Trim();
                bool hasInlineValue = rawValue.Length > 0;

                List<ParsedLine> blockLines = null;
                // A property with nothing after the colon takes its value from the indented lines
                // below it. i jumps to the last line consumed so those lines are not read again as
                // properties; an empty block is turned back into null, which the later code treats
                // as having no block.
                if (!hasInlineValue)
                {
                    blockLines = ReadIndentedBlock(lines, i + 1, line.Indent, out int blockEnd);
                    if (blockLines.Count > 0)
                        i = blockEnd;
                    else
                        blockLines = null;
                }

                // Inline text wins; otherwise the block lines are joined with spaces, which is the
                // form the list handlers and simple-value parsers read.
                string valueText = GetBlockValueText(rawValue, blockLines);

                // List-style entries (bursts, sub-emitters, sprites, collision planes, trigger
                // colliders, renderer meshes) are handled first because each one adds or edits a
                // list element rather than setting a single field.
                if (TryHandleListEntry(modification, plannedAssets, currentSection, propertyName, valueText))
                    continue;

                // A "3D Start Size" block holds per-axis lines such as "X: 1" that fill
                // startSizeX, startSizeY and startSizeZ; the startSize3D flag is then set to true.
                // This runs before the generic path, which would find no field for this name.
                if (currentSection == Section.Main && Is3DStartBlock(propertyName, "3DStartSize"))
                {
                    ParseAxisCurves(modification.main, "startSize", blockLines);
                    SetBoolField(modification.main, "startSize3D", true);
                    continue;
                }

                // Same handling as the size block, with ParseAxisCurves converting each axis from
                // degrees to radians because the prefix is startRotation.
                if (currentSection == Section.Main && Is3DStartBlock(propertyName, "3DStartRotation"))
                {
                    ParseAxisCurves(modification.main, "startRotation", blockLines);
                    SetBoolField(modification.main, "startRotation3D", true);
                    continue;
                }

                // Custom1 and Custom2 carry a nested block of "- field: value" lines that are
                // applied to the matching custom data stream object, not to the customData module
                // itself.
                if (currentSection == Section.CustomData && string.Equals(propertyName, "Custom1", StringComparison.OrdinalIgnoreCase))
                {
                    ParseCustomDataStream(modification.customData.custom1, blockLines);
                    continue;
                }

                if (currentSection == Section.CustomData && string.Equals(propertyName, "Custom2", StringComparison.OrdinalIgnoreCase))
                {
                    ParseCustomDataStream(modification.customData.custom2, blockLines);
                    continue;
                }

                // A Strength block with per-axis lines sets strengthX, strengthY and strengthZ and
                // turns on separateAxes. If no axis line parses, control falls through so the
                // block is read as a single strength value by the generic path.
                if (currentSection == Section.Noise && string.Equals(propertyName, "Strength", StringComparison.OrdinalIgnoreCase) && blockLines != null)
                {
                    if (ParseNoiseStrengthAxes(modification.noise, blockLines))
                    {
                        SetBoolField(modification.noise, "separateAxes", true);
                        continue;
                    }
                }

                // Null when the section has no target object on the modification; the property is
                // then dropped.
                object target = GetSectionTarget(modification, currentSection);
                if (target == null)
                    continue;

                // EmitFrom is not a field: it is translated into shape type and thickness settings
                // that depend on the shape type. When shapeType has already been set and enabled,
                // it is applied now. Otherwise, or when the value maps to nothing for the current
                // type, the text is kept in deferredShapeEmitFrom for a later retry.
                if (currentSection == Section.Shape && target is ShapeModification shapeMod && IsEmitFromProperty(propertyName))
                {
                    if (TryApplyShapeEmitFrom(shapeMod, valueText, shapeMod.shapeType != null && shapeMod.shapeType.Enabled))
                        deferredShapeEmitFrom = null;
                    else
                        deferredShapeEmitFrom = valueText;

                    continue;
                }

                // Mesh, Texture and Sprite in the Shape section can describe an asset to create.
                // The planned asset is recorded, and the same text still goes through
                // TrySetFieldValue, where aliases map these names to the meshId, textureId and
                // spriteId fields and ParseStringValue extracts the id from the key/value text.
                if (currentSection == Section.Shape && TryParseShapeAsset(plannedAssets, propertyName, valueText))
                {
                    string shapeField;
                    TrySetFieldValue(target, propertyName, valueText, blockLines, false, out shapeField);
                    continue;
                }

                // Rotation values in the text are in degrees. For both rotation modules, and for
                // any Main property whose normalized name starts with startrotation, parsed curves
                // are scaled by π/180 before storing.
                bool convertRotationCurves = currentSection == Section.RotationOverLifetime
                    || currentSection == Section.RotationBySpeed
                    || (currentSection == Section.Main && NormalizeName(propertyName).StartsWith("startrotation", StringComparison.Ordinal));

                // Properties that fail to resolve or parse are skipped. assignedField is the real
                // field name, which differs from the text when an alias matched: a property named
                // Rate gives rateOverTime.
                if (!TrySetFieldValue(target, propertyName, valueText, blockLines, convertRotationCurves, out var assignedField))
                    continue;

                // Writing an axis field such as startSizeY turns on the module's separateAxes flag
                // where one exists, so a single axis value is not left unused.
                EnsureSeparateAxesIfNeeded(target, assignedField);

                // Once shapeType is known, a pending EmitFrom can be resolved against it; the
                // fallback flag is passed as true because the type was just written.
                if (currentSection == Section.Shape &&
                    target is ShapeModification shapeApply &&
                    assignedField == "shapeType" &&
                    !string.IsNullOrWhiteSpace(deferredShapeEmitFrom))
                {
                    TryApplyShapeEmitFrom(shapeApply, deferredShapeEmitFrom, true);
                    deferredShapeEmitFrom = null;
                }
            }

            // A deferred EmitFrom that never met a shapeType line is tried once more with fallback
            // allowed; when the current shape type's value maps to no supported family, this does
            // nothing.
            if (!string.IsNullOrWhiteSpace(deferredShapeEmitFrom))
                TryApplyShapeEmitFrom(modification.shape, deferredShapeEmitFrom, true);

            return (modification, plannedAssets);
        }

        /// <summary>
        /// Names may end in an index, as in "Burst 2": the base name picks the handler and the
        /// index tells it which element. Collision and Trigger both use the name Transform but
        /// write to different lists. Returns false for every other property so Parse continues with
        /// its remaining cases.
        /// </summary>
        private static bool TryHandleListEntry(ParticleSystemModification modification, List<ElvoLia.Parsing.PlannedAsset> plannedAssets, Section section, string propertyName, string valueText)
        {
            if (!TrySplitIndexedName(propertyName, out string baseName, out int? indexFromName))
                baseName = propertyName;

            switch (section)
            {
                case Section.Emission when baseName.Equals("Burst", StringComparison.OrdinalIgnoreCase):
                    ParseBurst(modification.emission, indexFromName, valueText);
                    return true;

                case Section.SubEmitters when baseName.Equals("Emitter", StringComparison.OrdinalIgnoreCase):
                    ParseSubEmitter(modification.subEmitters, indexFromName, valueText);
                    return true;

                case Section.TextureSheetAnimation when baseName.Equals("Sprite", StringComparison.OrdinalIgnoreCase):
                    ParseSprite(modification.textureSheetAnimation, indexFromName, valueText, plannedAssets);
                    return true;

                case Section.Collision when baseName.Equals("Transform", StringComparison.OrdinalIgnoreCase):
                    ParsePlane(modification.collision, indexFromName, valueText);
                    return true;

                case Section.Trigger when baseName.Equals("Transform", StringComparison.OrdinalIgnoreCase):
                    ParseCollider(modification.trigger, indexFromName, valueText);
                    return true;

                case Section.Renderer when baseName.Equals("Mesh", StringComparison.OrdinalIgnoreCase):
                    ParseMesh(modification.renderer, indexFromName, valueText, plannedAssets);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each burst line adds a new entry. targetIndex is the index from the name or, without
        /// one, the current list length, so "- Burst: time=0; count=30;" after two earlier bursts
        /// targets index 2. Keys that are missing or do not parse are left unset on the entry.
        /// </summary>
        private static void ParseBurst(EmissionModification emission, int? indexFromName, string valueText)
        {
            if (emission == null)
                return;

            // The bursts list may start out null, so it is created on first use.
            emission.bursts ??= new List<EmissionBurstModification>();
            // Continuation is allowed so a count written as a curve, whose text can contain ';',
            // stays attached to the count key.
            var kv = ParseKeyValuePairs(valueText, true);

            int index = indexFromName ?? emission.bursts.Count;

            var burst = new EmissionBurstModification();
            SetConditionalValue(burst, nameof(EmissionBurstModification.targetIndex), index);

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(burst, nameof(EmissionBurstModification.deleteThisBurst), delete);

            if (TryParseFloat(kv, "time", out var time))
                SetConditionalValue(burst, nameof(EmissionBurstModification.time), time);

            // count is parsed as a full MinMaxCurve: "count=30" gives a constant and
            // "count=Random(10, 20)" gives two constants, 10 and 20.
            if (kv.TryGetValue("count", out var countRaw) && TryParseMinMaxCurve(TrimTrailingSemicolons(countRaw), out var count))
                SetConditionalValue(burst, nameof(EmissionBurstModification.count), count);

            // minCount and maxCount must fit in a short; a value such as 40000 fails to parse and
            // is skipped.
            if (TryParseShort(kv, "minCount", out var minCount))
                SetConditionalValue(burst, nameof(EmissionBurstModification.minCount), minCount);

            if (TryParseShort(kv, "maxCount", out var maxCount))
                SetConditionalValue(burst, nameof(EmissionBurstModification.maxCount), maxCount);

            if (TryParseInt(kv, "cycles", out var cycles))
                SetConditionalValue(burst, nameof(EmissionBurstModification.cycleCount), cycles);

            if (TryParseFloat(kv, "interval", out var interval))
                SetConditionalValue(burst, nameof(EmissionBurstModification.repeatInterval), interval);

            if (TryParseFloat(kv, "probability", out var probability))
                SetConditionalValue(burst, nameof(EmissionBurstModification.probability), probability);

            emission.bursts.Add(burst);
        }

        /// <summary>
        /// Collision planes are addressed by slot: the index from the name, else an index= key,
        /// else the end of the list. The list is padded up to that slot, and an existing entry
        /// there is edited in place, so "- Transform 0: delete=true;" followed by "- Transform 0:
        /// refPath=Floor;" fills one entry.
        /// </summary>
        private static void ParsePlane(CollisionModification collision, int? indexFromName, string valueText)
        {
            if (collision == null)
                return;

            var kv = ParseKeyValuePairs(valueText, true);
            int index = GetIndex(indexFromName, kv, collision.planeModifications.Count);
            EnsureListSize(collision.planeModifications, index + 1);

            // Padding leaves default elements, so an empty slot gets a fresh PlaneModification
            // here.
            var plane = collision.planeModifications[index] ?? new PlaneModification();

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(plane, nameof(PlaneModification.deleteThisTransform), delete);

            if (kv.TryGetValue("refPath", out var refPath))
                SetConditionalValue(plane, nameof(PlaneModification.transformRefPath), CleanValue(refPath));

            collision.planeModifications[index] = plane;
        }

        /// <summary>
        /// Trigger colliders use the same slot rules as collision planes: name index, then index=
        /// key, then append; an existing entry at the slot is updated rather than replaced.
        /// </summary>
        private static void ParseCollider(TriggerModification trigger, int? indexFromName, string valueText)
        {
            if (trigger == null)
                return;

            var kv = ParseKeyValuePairs(valueText, true);
            int index = GetIndex(indexFromName, kv, trigger.colliderModifications.Count);
            EnsureListSize(trigger.colliderModifications, index + 1);

            var collider = trigger.colliderModifications[index] ?? new ColliderModification();

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(collider, nameof(ColliderModification.deleteThisTransform), delete);

            if (kv.TryGetValue("refPath", out var refPath))
                SetConditionalValue(collider, nameof(ColliderModification.transformRefPath), CleanValue(refPath));

            trigger.colliderModifications[index] = collider;
        }

        /// <summary>
        /// Like bursts, every sub-emitter line appends a new entry whose targetIndex comes from the
        /// name or the current list count; entries are never merged by index.
        /// </summary>
        private static void ParseSubEmitter(SubEmittersModification subEmitters, int? indexFromName, string valueText)
        {
            if (subEmitters == null)
                return;

            var kv = ParseKeyValuePairs(valueText, true);
            int index = indexFromName ?? subEmitters.subEmitters.Count;

            var sub = new SubEmitterModification();
            SetConditionalValue(sub, nameof(SubEmitterModification.targetIndex), index);

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(sub, nameof(SubEmitterModification.deleteThisSubEmitter), delete);

            if (kv.TryGetValue("refPath", out var refPath))
                SetConditionalValue(sub, nameof(SubEmitterModification.subEmitterParticleSystemRefPath), CleanValue(refPath));

            // The type text is parsed case-insensitively into the enum type of the type field's
            // Value; text that names no member leaves the field untouched.
            if (kv.TryGetValue("type", out var typeRaw))
                TrySetEnumValue(sub, nameof(SubEmitterModification.type), typeRaw);

            // The inheritance flags may be given under inherit or under properties; inherit is
            // read when both are present.
            if (kv.TryGetValue("inherit", out var inheritRaw) || kv.TryGetValue("properties", out inheritRaw))
            {
                var properties = ParseSubEmitterProperties(inheritRaw);
                SetConditionalValue(sub, nameof(SubEmitterModification.properties), properties);
            }

            // The key emitProbability is tried first and emitProbablity second; whichever parses
            // as a float is stored.
            if (TryParseFloat(kv, "emitProbability", out var emitProbability) || TryParseFloat(kv, "emitProbablity", out emitProbability))
                SetConditionalValue(sub, nameof(SubEmitterModification.emitProbability), emitProbability);

            subEmitters.subEmitters.Add(sub);
        }

        /// <summary>
        /// Sprites use the same slot rules as collision planes. The spriteId comes from the id key,
        /// and when the entry also has description and id or name keys, a planned asset of type
        /// "image" is recorded.
        /// </summary>
        private static void ParseSprite(TextureSheetAnimationModification textureSheetAnimation, int? indexFromName, string valueText, List<ElvoLia.Parsing.PlannedAsset> plannedAssets)
        {
            if (textureSheetAnimation == null)
                return;

            var kv = ParseKeyValuePairs(valueText, true);
            int index = GetIndex(indexFromName, kv, textureSheetAnimation.sprites.Count);
            EnsureListSize(textureSheetAnimation.sprites, index + 1);

            var sprite = textureSheetAnimation.sprites[index] ?? new SpriteModification();

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(sprite, nameof(SpriteModification.deleteThisSprite), delete);

            if (kv.TryGetValue("id", out var id))
                SetConditionalValue(sprite, nameof(SpriteModification.spriteId), CleanValue(id));

            textureSheetAnimation.sprites[index] = sprite;

            TryAddPlannedAsset(plannedAssets, kv, "image", forceIsCharacter: false);
        }

        /// <summary>
        /// Mesh entries only edit slots that already exist in meshModifications. Without a name
        /// index or index= key the slot is 0, and any slot outside the list is ignored, so mesh
        /// lines never grow the list.
        /// </summary>
        private static void ParseMesh(RendererModification renderer, int? indexFromName, string valueText, List<ElvoLia.Parsing.PlannedAsset> plannedAssets)
        {
            if (renderer == null || renderer.meshModifications == null)
                return;

            var kv = ParseKeyValuePairs(valueText, true);
            int index = GetIndex(indexFromName, kv, 0);
            if (index < 0 || index >= renderer.meshModifications.Count)
                return;

            var mesh = renderer.meshModifications[index] ?? new MeshModification();

            if (TryParseBool(kv, "delete", out var delete))
                SetConditionalValue(mesh, nameof(MeshModification.deleteThisMesh), delete);

            // When the slot comes from the name ("Mesh 1"), an index= key can still give a
            // different value for the stored index field. Without a name index, the index= key has
            // already chosen the slot, so both agree.
            int meshSlotIndex = index;
            if (indexFromName.HasValue && TryParseInt(kv, "index", out int explicitIndex))
                meshSlotIndex = explicitIndex;

            SetConditionalValue(mesh, nameof(MeshModification.index), meshSlotIndex);

            if (kv.TryGetValue("id", out var meshId))
                SetConditionalValue(mesh, nameof(MeshModification.meshId), CleanValue(meshId));

            renderer.meshModifications[index] = mesh;

            TryAddPlannedAsset(plannedAssets, kv, "image", forceIsCharacter: false);
        }

        /// <summary>
        /// Returns true for every Mesh, Texture or Sprite property in the Shape section, even when
        /// no asset is planned, so Parse stops trying other special cases. Assets from here use
        /// type "fbx" and take IsCharacter from the text.
        /// </summary>
        private static bool TryParseShapeAsset(List<ElvoLia.Parsing.PlannedAsset> plannedAssets, string propertyName, string valueText)
        {
            if (plannedAssets == null)
                return false;

            if (!propertyName.Equals("Mesh", StringComparison.OrdinalIgnoreCase) &&
                !propertyName.Equals("Texture", StringComparison.OrdinalIgnoreCase) &&
                !propertyName.Equals("Sprite", StringComparison.OrdinalIgnoreCase))
                return false;

            var kv = ParseKeyValuePairs(valueText, false);
            TryAddPlannedAsset(plannedAssets, kv, "fbx", forceIsCharacter: null);
            return true;
        }

        /// <summary>
        /// An asset is planned only when a non-empty description and a non-empty id, or failing
        /// that name, are both present. forceIsCharacter overrides the IsCharacter key; null means
        /// read the key, defaulting to false when it is absent or unparsable.
        /// </summary>
        private static void TryAddPlannedAsset(List<ElvoLia.Parsing.PlannedAsset> plannedAssets, Dictionary<string, string> kv, string assetType, bool? forceIsCharacter)
        {
            if (plannedAssets == null || kv == null)
                return;

            if (!kv.TryGetValue("description", out var descriptionRaw))
                return;

            string description = CleanValue(descriptionRaw);
            if (string.IsNullOrWhiteSpace(description))
                return;

            string name = null;
            if (kv.TryGetValue("id", out var id))
                name = CleanValue(id);
            else if (kv.TryGetValue("name", out var nameRaw))
                name = CleanValue(nameRaw);

            if (string.IsNullOrWhiteSpace(name))
                return;

            bool isCharacter = false;
            if (forceIsCharacter.HasValue)
            {
                isCharacter = forceIsCharacter.Value;
            }
            else if (TryParseBool(kv, "IsCharacter", out var isCharacterParsed))
            {
                isCharacter = isCharacterParsed;
            }

            plannedAssets.Add(new ElvoLia.Parsing.PlannedAsset
            {
                Name = name,
                Description = description,
                AssetType = assetType,
                IsCharacter = isCharacter
            });
        }

        /// <summary>
        /// Each block line is matched by its first letter after any bullet, so "X: 1" writes
        /// startSizeX, formed from fieldPrefix plus the axis letter. For startRotation the values
        /// are converted from degrees: "Z: 90" stores a constant of about 1.5708. Lines starting
        /// with other letters, and values that do not parse, are skipped.
        /// </summary>
        private static void ParseAxisCurves(MainModification main, string fieldPrefix, List<ParsedLine> lines)
        {
            if (main == null || lines == null || lines.Count == 0)
                return;

            bool convertToRadians = fieldPrefix.Equals("startRotation", StringComparison.OrdinalIgnoreCase);

            foreach (var line in lines)
            {
                if (line == null || string.IsNullOrWhiteSpace(line.Trimmed))
                    continue;

                string content = TrimLeadingBullet(line.Trimmed);
                if (content.StartsWith("X", StringComparison.OrdinalIgnoreCase))
                {
                    string curveText = ExtractAxisCurveText(content);
                    if (curveText != null && TryParseMinMaxCurve(curveText, out var x))
                    {
                        if (convertToRadians)
                            x = ScaleRotationCurveFromLog(x);
                        SetConditionalValue(main, fieldPrefix + "X", x);
                    }
                    continue;
                }

                if (content.StartsWith("Y", StringComparison.OrdinalIgnoreCase))
                {
                    string curveText = ExtractAxisCurveText(content);
                    if (curveText != null && TryParseMinMaxCurve(curveText, out var y))
                    {
                        if (convertToRadians)
                            y = ScaleRotationCurveFromLog(y);
                        SetConditionalValue(main, fieldPrefix + "Y", y);
                    }
                    continue;
                }

                if (content.StartsWith("Z", StringComparison.OrdinalIgnoreCase))
                {
                    string curveText = ExtractAxisCurveText(content);
                    if (curveText != null && TryParseMinMaxCurve(curveText, out var z))
                    {
                        if (convertToRadians)
                            z = ScaleRotationCurveFromLog(z);
                        SetConditionalValue(main, fieldPrefix + "Z", z);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when at least one axis line parsed, which is what lets Parse decide between
        /// per-axis strength and falling through to the single-value path.
        /// </summary>
        private static bool ParseNoiseStrengthAxes(NoiseModification noise, List<ParsedLine> lines)
        {
            if (noise == null || lines == null || lines.Count == 0)
                return false;

            bool parsedAny = false;
            foreach (var line in lines)
            {
                if (line == null || string.IsNullOrWhiteSpace(line.Trimmed))
                    continue;

                string content = TrimLeadingBullet(line.Trimmed);
                if (!content.StartsWith("X", StringComparison.OrdinalIgnoreCase) &&
                    !content.StartsWith("Y", StringComparison.OrdinalIgnoreCase) &&
                    !content.StartsWith("Z", StringComparison.OrdinalIgnoreCase))
                    continue;

                // The axis letter is upper-cased so that "x: 0.3" still writes the field
                // strengthX.
                string axis = content.Substring(0, 1).ToUpperInvariant();
                string curveText = ExtractAxisCurveText(content);
                if (curveText == null || !TryParseMinMaxCurve(curveText, out var curve))
                    continue;

                SetConditionalValue(noise, "strength" + axis, curve);
                parsedAny = true;
            }

            return parsedAny;
        }

        /// <summary>
        /// Text after the first colon is the value, so "Y: Random(0, 1)" gives "Random(0, 1)".
        /// Blank or one-character input returns null and the caller skips the line.
        /// </summary>
        private static string ExtractAxisCurveText(string trimmed)
        {
            if (string.IsNullOrWhiteSpace(trimmed))
                return null;

            int colonIndex = trimmed.IndexOf(':');
            if (colonIndex >= 0)
                return trimmed.Substring(colonIndex + 1).Trim();

            // Fallback for log text like "X0.4260..." with no colon.
            if (trimmed.Length > 1)
                return trimmed.Substring(1).Trim();

            return null;
        }

        /// <summary>
        /// Mirrors Parse's bullet and indented-block handling, but without headers or special
        /// cases: every "- Name: value" line is assigned straight onto the stream object's fields.
        /// </summary>
        private static void ParseCustomDataStream(CustomDataStreamModification customDataStream, List<ParsedLine> lines)
        {
            if (customDataStream == null || lines == null || lines.Count == 0)
                return;

            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (line == null || string.IsNullOrWhiteSpace(line.Trimmed) || !line.Trimmed.StartsWith("-", StringComparison.Ordinal))
                    continue;

                string raw = line.Trimmed.Substring(1).Trim();
                int separatorIndex = raw.IndexOf(':');
                if (separatorIndex < 0)
                    continue;

                string propertyName = raw.Substring(0, separatorIndex).Trim();
                string rawValue = raw.Substring(separatorIndex + 1).Trim();
                bool hasInlineValue = rawValue.Length > 0;

                List<ParsedLine> blockLines = null;
                if (!hasInlineValue)
                {
                    blockLines = ReadIndentedBlock(lines, i + 1, line.Indent, out int blockEnd);
                    if (blockLines.Count > 0)
                        i = blockEnd;
                    else
                        blockLines = null;
                }

                string valueText = GetBlockValueText(rawValue, blockLines);
                TrySetFieldValue(customDataStream, propertyName, valueText, blockLines, false, out _);
            }
        }

        /// <summary>
        /// Comments are stripped and blank lines dropped; physical lines are then appended,
        /// separated by '\n', until IsLogicalLineComplete accepts the text. "- Color:
        /// Gradient|keys=[(0, rgb(1,0,0))," followed by "(1, rgb(0,0,1))];" becomes one logical
        /// line because the '[' stays open across the break.
        /// </summary>
        private static List<ParsedLine> BuildLogicalLines(string input)
        {
            var lines = new List<ParsedLine>();
            var chunks = input.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            var builder = new StringBuilder();
            int logicalIndent = 0;
            int bracketDepth = 0;

            foreach (var chunk in chunks)
            {
                if (chunk == null)
                    continue;

                string clean = StripInlineComments(chunk);
                if (string.IsNullOrWhiteSpace(clean))
                    continue;

                int indent = CountIndent(clean);
                string trimmedRight = clean.TrimEnd();

                // The indent and bracket count are reset only when a new logical line begins;
                // continuation lines do not change the recorded indent.
                if (builder.Length == 0)
                {
                    logicalIndent = indent;
                    bracketDepth = 0;
                }
                else
                {
                    builder.Append('\n');
                }

                builder.Append(trimmedRight);
                bracketDepth = UpdateBracketDepth(trimmedRight, bracketDepth);

                if (IsLogicalLineComplete(builder.ToString(), bracketDepth))
                {
                    string logical = builder.ToString();
                    lines.Add(new ParsedLine
                    {
                        Indent = logicalIndent,
                        Text = logical,
                        Trimmed = logical.Trim()
                    });
                    builder.Clear();
                }
            }

            // Text still open at the end of input, such as a last property without ';', is emitted
            // anyway so it is not lost.
            if (builder.Length > 0)
            {
                string logical = builder.ToString();
                lines.Add(new ParsedLine
                {
                    Indent = logicalIndent,
                    Text = logical,
                    Trimmed = logical.Trim()
                });
            }

            return lines;
        }

        /// <summary>
        /// Collects the lines after a "- Name:" property until a line at or left of the parent's
        /// indent that is a "- " bullet or a recognized module header. Deeper lines, and same-level
        /// lines that are neither, go into the block. endIndex is the last index consumed, or
        /// startIndex - 1 when nothing was taken, so the caller's loop resumes at the right line.
        /// </summary>
        private static List<ParsedLine> ReadIndentedBlock(List<ParsedLine> lines, int startIndex, int parentIndent, out int endIndex)
        {
            var block = new List<ParsedLine>();
            endIndex = startIndex - 1;

            for (int i = startIndex; i < lines.Count; i++)
            {
                var next = lines[i];
                if (next == null)
                    continue;

                bool isBullet = IsBulletLine(next.Trimmed);
                bool isSectionHeader = IsSectionHeaderLine(next.Trimmed);
                if (next.Indent <= parentIndent && (isBullet || isSectionHeader))
                {
                    endIndex = i - 1;
                    return block;
                }

                block.Add(next);
                endIndex = i;
            }

            return block;
        }

        /// <summary>
        /// Inline text always wins. Otherwise a block with "- X: 1" and "- Y: 2" becomes "X: 1 Y:
        /// 2", and with neither the original empty text is returned.
        /// </summary>
        private static string GetBlockValueText(string valueText, List<ParsedLine> blockLines)
        {
            if (!string.IsNullOrWhiteSpace(valueText))
                return valueText;

            if (blockLines == null || blockLines.Count == 0)
                return valueText;

            return string.Join(" ", blockLines.Select(l => TrimLeadingBullet(l.Trimmed)));
        }

        /// <summary>
        /// "[Enabled] Emission" gives the name Emission and enabled true; "[Disabled] ..." gives
        /// false; any other bracket text gives the name with enabled left null. close &gt; 1
        /// requires at least one character between the brackets.
        /// </summary>
        private static bool TryParseModuleHeader(string trimmed, out string moduleName, out bool? enabled)
        {
            moduleName = null;
            enabled = null;

            if (string.IsNullOrWhiteSpace(trimmed))
                return false;

            if (trimmed.StartsWith("[", StringComparison.Ordinal))
            {
                int close = trimmed.IndexOf(']');
                if (close > 1)
                {
                    string statusText = trimmed.Substring(1, close - 1).Trim();
                    if (statusText.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                        enabled = true;
                    else if (statusText.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
                        enabled = false;

                    moduleName = trimmed.Substring(close + 1).Trim();
                    return !string.IsNullOrWhiteSpace(moduleName);
                }
            }

            // Any line that neither starts with '-' nor contains ':' counts as a header candidate;
            // whether it names a real module is decided afterwards by TryResolveSection.
            if (!trimmed.StartsWith("-", StringComparison.Ordinal) && !trimmed.Contains(":", StringComparison.Ordinal))
            {
                moduleName = trimmed.Trim();
                return !string.IsNullOrWhiteSpace(moduleName);
            }

            return false;
        }

        /// <summary>
        /// Requires whitespace after the dash so that a value line such as "-0.5" is not mistaken
        /// for a bullet that ends a block.
        /// </summary>
        private static bool IsBulletLine(string trimmed)
        {
            if (string.IsNullOrWhiteSpace(trimmed))
                return false;

            return trimmed.Length >= 2 && trimmed[0] == '-' && char.IsWhiteSpace(trimmed[1]);
        }

        /// <summary>
        /// Only headers naming a known module end an indented block; other bare text stays inside
        /// it.
        /// </summary>
        private static bool IsSectionHeaderLine(string trimmed)
        {
            if (!TryParseModuleHeader(trimmed, out var moduleName, out _))
                return false;

            return TryResolveSection(moduleName, out _);
        }

        /// <summary>
        /// Matching uses NormalizeName, so "Texture Sheet Animation" and "texture_sheet_animation"
        /// both resolve to TextureSheetAnimation; Trigger and Triggers are both accepted.
        /// </summary>
        private static bool TryResolveSection(string moduleName, out Section section)
        {
            section = Section.None;
            if (string.IsNullOrWhiteSpace(moduleName))
                return false;

            switch (NormalizeName(moduleName))
            {
                case "main": section = Section.Main; return true;
                case "emission": section = Section.Emission; return true;
                case "shape": section = Section.Shape; return true;
                case "velocityoverlifetime": section = Section.VelocityOverLifetime; return true;
                case "limitvelocityoverlifetime": section = Section.LimitVelocityOverLifetime; return true;
                case "inheritvelocity": section = Section.InheritVelocity; return true;
                case "lifetimebyemitterspeed": section = Section.LifetimeByEmitterSpeed; return true;
                case "forceoverlifetime": section = Section.ForceOverLifetime; return true;
                case "coloroverlifetime": section = Section.ColorOverLifetime; return true;
                case "colorbyspeed": section = Section.ColorBySpeed; return true;
                case "sizeoverlifetime": section = Section.SizeOverLifetime; return true;
                case "sizebyspeed": section = Section.SizeBySpeed; return true;
                case "rotationoverlifetime": section = Section.RotationOverLifetime; return true;
                case "rotationbyspeed": section = Section.RotationBySpeed; return true;
                case "externalforces": section = Section.ExternalForces; return true;
                case "noise": section = Section.Noise; return true;
                case "collision": section = Section.Collision; return true;
                case "trigger":
                case "triggers": section = Section.Trigger; return true;
                case "subemitters": section = Section.SubEmitters; return true;
                case "texturesheetanimation": section = Section.TextureSheetAnimation; return true;
                case "lights": section = Section.Lights; return true;
                case "trails": section = Section.Trails; return true;
                case "customdata": section = Section.CustomData; return true;
                case "renderer": section = Section.Renderer; return true;
                default: return false;
            }
        }

        /// <summary>
        /// Returns null for None, which makes both SetModuleEnabled and the generic property path
        /// do nothing.
        /// </summary>
        private static object GetSectionTarget(ParticleSystemModification modification, Section section)
        {
            if (modification == null)
                return null;

            switch (section)
            {
                case Section.Main: return modification.main;
                case Section.Emission: return modification.emission;
                case Section.Shape: return modification.shape;
                case Section.VelocityOverLifetime: return modification.velocityOverLifetime;
                case Section.LimitVelocityOverLifetime: return modification.limitVelocityOverLifetime;
                case Section.InheritVelocity: return modification.inheritVelocity;
                case Section.LifetimeByEmitterSpeed: return modification.lifetimeByEmitterSpeed;
                case Section.ForceOverLifetime: return modification.forceOverLifetime;
                case Section.ColorOverLifetime: return modification.colorOverLifetime;
                case Section.ColorBySpeed: return modification.colorBySpeed;
                case Section.SizeOverLifetime: return modification.sizeOverLifetime;
                case Section.SizeBySpeed: return modification.sizeBySpeed;
                case Section.RotationOverLifetime: return modification.rotationOverLifetime;
                case Section.RotationBySpeed: return modification.rotationBySpeed;
                case Section.ExternalForces: return modification.externalForces;
                case Section.Noise: return modification.noise;
                case Section.Collision: return modification.collision;
                case Section.Trigger: return modification.trigger;
                case Section.SubEmitters: return modification.subEmitters;
                case Section.TextureSheetAnimation: return modification.textureSheetAnimation;
                case Section.Lights: return modification.lights;
                case Section.Trails: return modification.trails;
                case Section.CustomData: return modification.customData;
                case Section.Renderer: return modification.renderer;
                default: return null;
            }
        }

        /// <summary>
        /// Every module is enabled through a field named enabled; a module object without that
        /// field is left unchanged.
        /// </summary>
        private static void SetModuleEnabled(ParticleSystemModification modification, Section section, bool enabled)
        {
            object target = GetSectionTarget(modification, section);
            if (target == null)
                return;

            SetBoolField(target, nameof(EmissionModification.enabled), enabled);
        }

        /// <summary>
        /// Checks that the named field exists on the target before handing it to
        /// SetConditionalValue, which wraps the bool in the field's Value.
        /// </summary>
        private static void SetBoolField(object target, string fieldName, bool value)
        {
            if (target == null || string.IsNullOrWhiteSpace(fieldName))
                return;

            var field = target.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return;

            SetConditionalValue(target, field.Name, value);
        }

        /// <summary>
        /// The property name is normalized and looked up among the target's fields and aliases. The
        /// field must already hold a non-null wrapper with a Value field, and Value's type picks
        /// the parser. Curves and gradients can be read from either the inline text or the indented
        /// block; other types use the inline or joined text. On success fieldName is the real field
        /// name and the wrapper is marked enabled.
        /// </summary>
        private static bool TrySetFieldValue(object target, string propertyName, string valueText, List<ParsedLine> blockLines, bool convertRotationCurves, out string fieldName)
        {
            fieldName = null;
            if (target == null || string.IsNullOrWhiteSpace(propertyName))
                return false;

            var lookup = GetFieldLookup(target.GetType());
            if (!lookup.TryGetValue(NormalizeName(propertyName), out var field))
                return false;

            fieldName = field.Name;

            var fieldValue = field.GetValue(target);
            if (fieldValue == null)
                return false;

            var valueProp = fieldValue.GetType().GetField("Value", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (valueProp == null)
                return false;

            var valueType = valueProp.FieldType;
            object parsedValue;

            if (valueType == typeof(ParticleSystem.MinMaxCurve))
            {
                // Block lines are joined with spaces after removing bullets, so a curve written
                // over several lines is parsed as one expression.
                if (blockLines != null && blockLines.Count > 0)
                {
                    if (!TryParseMinMaxCurve(string.Join(" ", blockLines.Select(l => TrimLeadingBullet(l.Trimmed))), out var curve))
                        return false;

                    if (convertRotationCurves)
                        curve = ScaleRotationCurveFromLog(curve);

                    parsedValue = curve;
                }
                else
                {
                    if (!TryParseMinMaxCurve(TrimTrailingSemicolons(valueText), out var curve))
                        return false;

                    if (convertRotationCurves)
                        curve = ScaleRotationCurveFromLog(curve);

                    parsedValue = curve;
                }
            }
            else if (valueType == typeof(ParticleSystem.MinMaxGradient))
            {
                // Gradients keep the block as separate lines so that two colour lines can form a
                // TwoColors gradient.
                if (blockLines != null && blockLines.Count > 0)
                {
                    if (!TryParseMinMaxGradientBlock(blockLines, out var gradient))
                        return false;

                    parsedValue = gradient;
                }
                else
                {
                    if (!TryParseMinMaxGradientExpression(TrimTrailingSemicolons(valueText), out var gradient))
                        return false;

                    parsedValue = gradient;
                }
            }
            else
            {
                if (!TryParseSimpleValue(valueType, valueText, out parsedValue))
                    return false;
            }

            SetConditionalValue(target, field.Name, parsedValue);
            return true;
        }

        /// <summary>
        /// Returns false when the text does not fit the type, leaving the field as it was. Each
        /// type is tried only after trailing semicolons are removed.
        /// </summary>
        private static bool TryParseSimpleValue(Type valueType, string valueText, out object value)
        {
            value = null;

            // Strings always succeed: blank text or "null" yields null, so such a line clears a
            // string field.
            if (valueType == typeof(string))
            {
                value = ParseStringValue(valueText);
                return true;
            }

            string clean = TrimTrailingSemicolons(valueText);
            if (string.IsNullOrWhiteSpace(clean))
                return false;

            if (valueType == typeof(int))
            {
                if (!int.TryParse(clean, NumberStyles.Integer, Invariant, out int parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(short))
            {
                if (!short.TryParse(clean, NumberStyles.Integer, Invariant, out short parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(uint))
            {
                if (!uint.TryParse(clean, NumberStyles.Integer, Invariant, out uint parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(float))
            {
                if (!float.TryParse(clean, NumberStyles.Float, Invariant, out float parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(bool))
            {
                // bool.TryParse accepts true and false in any letter case; "1" and "0" are
                // accepted as well.
                if (!bool.TryParse(clean, out bool parsed))
                {
                    if (clean == "1") parsed = true;
                    else if (clean == "0") parsed = false;
                    else return false;
                }

                value = parsed;
                return true;
            }

            if (valueType == typeof(Vector2))
            {
                if (!TryParseVector2(clean, out Vector2 parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(Vector3))
            {
                if (!TryParseVector3(clean, out Vector3 parsed))
                    return false;
                value = parsed;
                return true;
            }

            if (valueType == typeof(Color))
            {
                if (!TryParseColor(clean, out Color parsed))
                    return false;
                value = parsed;
                return true;
            }

            // The integer is used as the raw layer bit mask: "5" selects layers 0 and 2.
            if (valueType == typeof(LayerMask))
            {
                if (!int.TryParse(clean, NumberStyles.Integer, Invariant, out int layerValue))
                    return false;
                value = new LayerMask { value = layerValue };
                return true;
            }

            // "null" is rejected so it cannot clear an enum. StretchedBillboard is accepted for
            // the render mode and mapped to the member name Stretch. Names are matched
            // case-insensitively, with an integer fallback converted through Enum.ToObject.
            if (valueType.IsEnum)
            {
                if (string.Equals(clean, "null", StringComparison.OrdinalIgnoreCase))
                    return false;

                if (valueType == typeof(ParticleSystemRenderMode) && string.Equals(clean, "StretchedBillboard", StringComparison.OrdinalIgnoreCase))
                    clean = "Stretch";

                if (Enum.TryParse(valueType, clean, true, out object enumValue))
                {
                    value = enumValue;
                    return true;
                }

                if (int.TryParse(clean, NumberStyles.Integer, Invariant, out int asInt))
                {
                    value = Enum.ToObject(valueType, asInt);
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Tries forms in a fixed order: TwoCurvesMin/TwoCurvesMax with '=' separators, then
        /// CurveMin/CurveMax with '|' separators, then any text containing Curve as a single curve,
        /// and finally plain numbers. The order matters because the word Curve also occurs in the
        /// earlier forms. "2" gives Constant 2 and "Random(1, 3)" gives TwoConstants from 1 to 3;
        /// numbers after the second are ignored.
        /// </summary>
        private static bool TryParseMinMaxCurve(string expression, out ParticleSystem.MinMaxCurve curve)
        {
            curve = default;
            if (string.IsNullOrWhiteSpace(expression))
                return false;

            string text = TrimTrailingSemicolons(expression);

            // Strip axis prefix like "X: ..." or "Y: ..."
            if (text.Length > 1)
            {
                char firstCharacter = text[0];
                if ((firstCharacter == 'X' || firstCharacter == 'Y' || firstCharacter == 'Z' || firstCharacter == 'x' || firstCharacter == 'y' || firstCharacter == 'z') && text[1] == ':')
                    text = text.Substring(2).Trim();
            }

            // TwoCurves (min/max animation curves)
            if (text.IndexOf("TwoCurvesMin", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The max segment is searched only after the end of the min segment. If
                // TwoCurvesMax is absent, the empty segment fails to parse and so does the whole
                // value. The multiplier is taken from the min segment only.
                if (!TryExtractValue(text, "TwoCurvesMin", out string minSegment, out int minEnd))
                    return false;

                string maxSegment = string.Empty;
                if (TryExtractValue(text.Substring(minEnd), "TwoCurvesMax", out string parsedMaxSegment, out _))
                    maxSegment = parsedMaxSegment;

                if (!TryParseCurveSegment(minSegment, out AnimationCurve minCurve, out float minMul))
                    return false;

                if (!TryParseCurveSegment(maxSegment, out AnimationCurve maxCurve, out _))
                    return false;

                curve = new ParticleSystem.MinMaxCurve
                {
                    mode = ParticleSystemCurveMode.TwoCurves,
                    curveMin = minCurve,
                    curveMax = maxCurve,
                    curveMultiplier = minMul
                };
                return true;
            }

            // CurveMin/CurveMax (min/max animation curves)
            bool hasCurveMin = TryExtractCurveToken(text, "CurveMin", out string minCurveSegment, out _);
            bool hasCurveMax = TryExtractCurveToken(text, "CurveMax", out string maxCurveSegment, out _);
            // When both segments parse, the result is TwoCurves; when only one parses, it becomes
            // a single Curve using whichever exists. curveMultiplier comes from the min segment,
            // or stays 1 when that segment is absent or does not parse. If neither parses, control
            // falls through to the single-curve form below.
            if (hasCurveMin || hasCurveMax)
            {
                AnimationCurve minCurve = null;
                AnimationCurve maxCurve = null;
                float mulMin = 1f;

                if (hasCurveMin && TryParseCurveSegment(minCurveSegment, out var parsedMinCurve, out mulMin))
                    minCurve = parsedMinCurve;

                if (hasCurveMax && TryParseCurveSegment(maxCurveSegment, out var parsedMaxCurve, out _))
                    maxCurve = parsedMaxCurve;

                if (minCurve != null && maxCurve != null)
                {
                    curve = new ParticleSystem.MinMaxCurve
                    {
                        mode = ParticleSystemCurveMode.TwoCurves,
                        curveMin = minCurve,
                        curveMax = maxCurve,
                        curveMultiplier = mulMin
                    };
                    return true;
                }

                if (minCurve != null || maxCurve != null)
                {
                    curve = new ParticleSystem.MinMaxCurve
                    {
                        mode = ParticleSystemCurveMode.Curve,
                        curve = minCurve ?? maxCurve,
                        curveMultiplier = mulMin
                    };
                    return true;
                }
            }

            // "Curve|multiplier=2, keys=[(0,0),(1,1)]" gives a Curve with two keys and multiplier
            // 2; without a recognizable token the whole text is read as the segment.
            if (text.IndexOf("Curve", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                if (!TryExtractCurveToken(text, "Curve", out string curveSegment, out _))
                    curveSegment = text;

                if (!TryParseCurveSegment(curveSegment, out var singleCurve, out var curveMul))
                    return false;

                curve = new ParticleSystem.MinMaxCurve
                {
                    mode = ParticleSystemCurveMode.Curve,
                    curve = singleCurve,
                    curveMultiplier = curveMul
                };
                return true;
            }

            // Constants
            var floats = ExtractFloats(text);
            if (floats.Count == 0)
                return false;

            if (floats.Count == 1)
            {
                curve = new ParticleSystem.MinMaxCurve
                {
                    mode = ParticleSystemCurveMode.Constant,
                    constant = floats[0]
                };
                return true;
            }

            curve = new ParticleSystem.MinMaxCurve
            {
                mode = ParticleSystemCurveMode.TwoConstants,
                constantMin = floats[0],
                constantMax = floats[1]
            };
            return true;
        }

        private static ParticleSystem.MinMaxCurve ScaleMinMaxCurveValues(ParticleSystem.MinMaxCurve curve, float scale)
        {
            if (Mathf.Approximately(scale, 1f))
                return curve;

            var scaled = curve;
            switch (curve.mode)
            {
                case ParticleSystemCurveMode.Constant:
                    scaled.constant *= scale;
                    break;
                case ParticleSystemCurveMode.TwoConstants:
                    scaled.constantMin *= scale;
                    scaled.constantMax *= scale;
                    break;
                case ParticleSystemCurveMode.Curve:
                    scaled.curve = ScaleAnimationCurve(curve.curve, scale);
                    break;
                case ParticleSystemCurveMode.TwoCurves:
                    scaled.curveMin = ScaleAnimationCurve(curve.curveMin, scale);
                    scaled.curveMax = ScaleAnimationCurve(curve.curveMax, scale);
                    break;
            }

            return scaled;
        }

        /// <summary>
        /// Constants are multiplied by π/180 directly, so 180 becomes about 3.1416. For curve modes
        /// only curveMultiplier is scaled, and the keyframe values stay in the units they were
        /// written in.
        /// </summary>
        private static ParticleSystem.MinMaxCurve ScaleRotationCurveFromLog(ParticleSystem.MinMaxCurve curve)
        {
            const float degreesToRadians = (float)(Math.PI / 180.0);
            var converted = curve;

            switch (curve.mode)
            {
                case ParticleSystemCurveMode.Constant:
                    converted.constant *= degreesToRadians;
                    break;
                case ParticleSystemCurveMode.TwoConstants:
                    converted.constantMin *= degreesToRadians;
                    converted.constantMax *= degreesToRadians;
                    break;
                case ParticleSystemCurveMode.Curve:
                case ParticleSystemCurveMode.TwoCurves:
                    converted.curveMultiplier *= degreesToRadians;
                    break;
            }

            return converted;
        }

        private static AnimationCurve ScaleAnimationCurve(AnimationCurve curve, float scale)
        {
            if (curve == null)
                return null;

            var keys = curve.keys;
            for (int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                key.value *= scale;
                key.inTangent *= scale;
                key.outTangent *= scale;
                keys[i] = key;
            }

            var scaled = new AnimationCurve(keys)
            {
                preWrapMode = curve.preWrapMode,
                postWrapMode = curve.postWrapMode
            };

            return scaled;
        }

        /// <summary>
        /// Returns an empty curve with multiplier 1 on blank input, and returns true with an empty
        /// curve when no keys=[ is present, so "Curve|multiplier=3" yields a keyless curve with
        /// multiplier 3. The multiplier text runs up to the next comma: "multiplier=2,
        /// keys=[(0,0)]" gives 2.
        /// </summary>
        private static bool TryParseCurveSegment(string segment, out AnimationCurve curve, out float multiplier)
        {
            curve = new AnimationCurve();
            multiplier = 1f;

            if (string.IsNullOrWhiteSpace(segment))
                return false;

            string text = TrimTrailingSemicolons(segment);

            int mulIndex = IndexOfIgnoreCase(text, "multiplier=");
            if (mulIndex >= 0)
            {
                // 11 is the length of "multiplier=", so valueStart points at the first character
                // of the number.
                int valueStart = mulIndex + 11;
                int valueEnd = text.IndexOf(',', valueStart);
                if (valueEnd < 0)
                    valueEnd = text.Length;

                string mulText = text.Substring(valueStart, valueEnd - valueStart).Trim();
                if (float.TryParse(mulText, NumberStyles.Float, Invariant, out float parsedMul))
                    multiplier = parsedMul;
            }

            int keysIndex = IndexOfIgnoreCase(text, "keys=[");
            if (keysIndex < 0)
                return true;

            int keysStart = text.IndexOf('[', keysIndex);
            // The last ']' in the segment closes the key list, so brackets inside the list stay
            // part of the key text.
            int keysEnd = text.LastIndexOf(']');
            if (keysStart < 0 || keysEnd <= keysStart)
                return true;

            string keyBlock = text.Substring(keysStart + 1, keysEnd - keysStart - 1).Trim();
            var keys = ParseKeyframes(keyBlock);
            curve = new AnimationCurve(keys.ToArray());

            return true;
        }

        /// <summary>
        /// Tried in order: a plain colour becomes a constant gradient, then GradientMin/GradientMax
        /// (two gradients, or one if only one parses), then a leading "Gradient|", then a leading
        /// "RandomColor|". Returns false when none of these produce a value.
        /// </summary>
        private static bool TryParseMinMaxGradientExpression(string expression, out ParticleSystem.MinMaxGradient gradient)
        {
            gradient = default;
            if (string.IsNullOrWhiteSpace(expression))
                return false;

            string text = TrimTrailingSemicolons(expression);

            if (TryParseColor(text, out var directColor))
            {
                gradient = new ParticleSystem.MinMaxGradient(directColor);
                return true;
            }

            bool hasGradientMin = IndexOfIgnoreCase(text, "GradientMin") >= 0;
            bool hasGradientMax = IndexOfIgnoreCase(text, "GradientMax") >= 0;

            if (hasGradientMin || hasGradientMax)
            {
                bool minOk = TryExtractCurveToken(text, "GradientMin", out string minSegment, out _);
                bool maxOk = TryExtractCurveToken(text, "GradientMax", out string maxSegment, out _);

                Gradient min = null;
                Gradient max = null;

                if (minOk && TryParseGradientKeys(minSegment, out var minGradient))
                    min = minGradient;

                if (maxOk && TryParseGradientKeys(maxSegment, out var maxGradient))
                    max = maxGradient;

                if (min != null && max != null)
                {
                    gradient = new ParticleSystem.MinMaxGradient
                    {
                        mode = ParticleSystemGradientMode.TwoGradients,
                        gradientMin = min,
                        gradientMax = max
                    };
                    return true;
                }

                if (min != null || max != null)
                {
                    gradient = new ParticleSystem.MinMaxGradient
                    {
                        mode = ParticleSystemGradientMode.Gradient,
                        gradient = min ?? max
                    };
                    return true;
                }
            }

            if (text.StartsWith("Gradient", StringComparison.OrdinalIgnoreCase))
            {
                if (TryExtractCurveToken(text, "Gradient", out string gradientSegment, out _))
                {
                    if (TryParseGradientKeys(gradientSegment, out var gradientValue))
                    {
                        gradient = new ParticleSystem.MinMaxGradient
                        {
                            mode = ParticleSystemGradientMode.Gradient,
                            gradient = gradientValue
                        };
                        return true;
                    }
                }
            }

            if (text.StartsWith("RandomColor", StringComparison.OrdinalIgnoreCase))
            {
                if (TryExtractCurveToken(text, "RandomColor", out string randomSegment, out _))
                {
                    if (TryParseGradientKeys(randomSegment, out var randomGradient))
                    {
                        gradient = new ParticleSystem.MinMaxGradient
                        {
                            mode = ParticleSystemGradientMode.RandomColor,
                            gradient = randomGradient
                        };
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A single non-empty line is read as an expression. Two or more lines whose first two are
        /// colours become TwoColors from those two; anything else is joined with spaces and read as
        /// one expression.
        /// </summary>
        private static bool TryParseMinMaxGradientBlock(List<ParsedLine> lines, out ParticleSystem.MinMaxGradient gradient)
        {
            gradient = default;
            if (lines == null || lines.Count == 0)
                return false;

            var values = lines.Select(l => TrimLeadingBullet(l.Trimmed)).Where(v => !string.IsNullOrWhiteSpace(v)).ToList();
            if (values.Count == 1)
                return TryParseMinMaxGradientExpression(values[0], out gradient);

            if (values.Count >= 2 && TryParseColor(values[0], out var minColor) && TryParseColor(values[1], out var maxColor))
            {
                gradient = new ParticleSystem.MinMaxGradient
                {
                    mode = ParticleSystemGradientMode.TwoColors,
                    colorMin = minColor,
                    colorMax = maxColor
                };
                return true;
            }

            return TryParseMinMaxGradientExpression(string.Join(" ", values), out gradient);
        }

        /// <summary>
        /// Each top-level tuple is (time, value): "(0, rgb(1,0,0)), (1, a(0))" yields a red colour
        /// key at 0 and an alpha key of 0 at 1. Tuples whose time does not parse are skipped. Fails
        /// only when the segment has no keys=[...] list.
        /// </summary>
        private static bool TryParseGradientKeys(string segment, out Gradient gradient)
        {
            gradient = new Gradient();
            if (string.IsNullOrWhiteSpace(segment))
                return false;

            string text = TrimTrailingSemicolons(segment);
            int keysIndex = IndexOfIgnoreCase(text, "keys=[");
            if (keysIndex < 0)
                return false;

            int keysStart = text.IndexOf('[', keysIndex);
            int keysEnd = text.LastIndexOf(']');
            if (keysStart < 0 || keysEnd <= keysStart)
                return false;

            string keysBlock = text.Substring(keysStart + 1, keysEnd - keysStart - 1);
            var colorKeys = new List<GradientColorKey>();
            var alphaKeys = new List<GradientAlphaKey>();

            foreach (var tuple in ExtractTuples(keysBlock))
            {
                var items = SplitCsv(tuple);
                if (items.Count < 2)
                    continue;

                if (!float.TryParse(items[0], NumberStyles.Float, Invariant, out float time))
                    continue;

                string rhs = items[1].Trim();
                // rgba is checked before rgb because "rgba" also starts with "rgb". An rgba value
                // is split into a colour key with alpha forced to 1 and a separate alpha key at
                // the same time.
                if (rhs.StartsWith("rgba", StringComparison.OrdinalIgnoreCase))
                {
                    if (!TryParseColor(rhs, out var c))
                        continue;

                    colorKeys.Add(new GradientColorKey(new Color(c.r, c.g, c.b, 1f), time));
                    alphaKeys.Add(new GradientAlphaKey(c.a, time));
                    continue;
                }

                if (rhs.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
                {
                    if (!TryParseColor(rhs, out var c))
                        continue;

                    colorKeys.Add(new GradientColorKey(new Color(c.r, c.g, c.b, 1f), time));
                    continue;
                }

                // "a(0.5)" sets only an alpha key; the prefix and closing parenthesis are removed
                // before parsing the number.
                if (rhs.StartsWith("a(", StringComparison.OrdinalIgnoreCase))
                {
                    string numberText = rhs.Substring(2).TrimEnd(')');
                    if (float.TryParse(numberText, NumberStyles.Float, Invariant, out float a))
                        alphaKeys.Add(new GradientAlphaKey(a, time));
                }
            }

            // When the text supplied no colour keys, white at 0 and 1 is used; likewise, fully
            // opaque alpha at 0 and 1 is used when no alpha keys were given, so a keys list with
            // only colours still yields an opaque gradient.
            if (colorKeys.Count == 0)
            {
                colorKeys.Add(new GradientColorKey(Color.white, 0f));
                colorKeys.Add(new GradientColorKey(Color.white, 1f));
            }

            if (alphaKeys.Count == 0)
            {
                alphaKeys.Add(new GradientAlphaKey(1f, 0f));
                alphaKeys.Add(new GradientAlphaKey(1f, 1f));
            }

            gradient.SetKeys(colorKeys.ToArray(), alphaKeys.ToArray());
            return true;
        }

        /// <summary>
        /// "vec2(1, 2)", "(1, 2)" and "1, 2" all give (1, 2). Items after the second are ignored,
        /// and fewer than two, or any that fail to parse, return false.
        /// </summary>
        internal static bool TryParseVector2(string text, out Vector2 v2)
        {
            v2 = default;

            string clean = TrimTrailingSemicolons(text).Trim();
            if (clean.StartsWith("vec2", StringComparison.OrdinalIgnoreCase))
                clean = clean.Substring(4);

            clean = clean.Trim();
            if (clean.StartsWith("(") && clean.EndsWith(")"))
                clean = clean.Substring(1, clean.Length - 2);

            var items = SplitCsv(clean);
            if (items.Count < 2)
                return false;

            if (!float.TryParse(items[0], NumberStyles.Float, Invariant, out float x))
                return false;
            if (!float.TryParse(items[1], NumberStyles.Float, Invariant, out float y))
                return false;

            v2 = new Vector2(x, y);
            return true;
        }

        /// <summary>
        /// Same rules as TryParseVector2 with three required components: "vec3(0, 1, 0)" gives (0,
        /// 1, 0).
        /// </summary>
        internal static bool TryParseVector3(string text, out Vector3 v3)
        {
            v3 = default;

            string clean = TrimTrailingSemicolons(text).Trim();
            if (clean.StartsWith("vec3", StringComparison.OrdinalIgnoreCase))
                clean = clean.Substring(4);

            clean = clean.Trim();
            if (clean.StartsWith("(") && clean.EndsWith(")"))
                clean = clean.Substring(1, clean.Length - 2);

            var items = SplitCsv(clean);
            if (items.Count < 3)
                return false;

            if (!float.TryParse(items[0], NumberStyles.Float, Invariant, out float x))
                return false;
            if (!float.TryParse(items[1], NumberStyles.Float, Invariant, out float y))
                return false;
            if (!float.TryParse(items[2], NumberStyles.Float, Invariant, out float z))
                return false;

            v3 = new Vector3(x, y, z);
            return true;
        }

        /// <summary>
        /// rgba and rgb components are used as written, not divided by 255, so "rgba(1, 0.5, 0, 1)"
        /// is orange. Hex needs exactly 6 (RRGGBB) or 8 (RRGGBBAA) digits: "#FF8000" gives r 1, g
        /// 128/255 ≈ 0.502, b 0, a 1.
        /// </summary>
        internal static bool TryParseColor(string text, out Color color)
        {
            color = default;
            // CleanValue drops the semicolons and matching outer quotes, and turns "null" into null.
            string clean = (CleanValue(text) ?? string.Empty).Trim();

            // rgba must be tested before rgb because "rgba(...)" also starts with "rgb".
            if (clean.StartsWith("rgba", StringComparison.OrdinalIgnoreCase))
            {
                var items = SplitCsv(clean.Substring(4).Trim().TrimStart('(').TrimEnd(')'));
                if (items.Count < 4)
                    return false;

                if (!float.TryParse(items[0], NumberStyles.Float, Invariant, out float r))
                    return false;
                if (!float.TryParse(items[1], NumberStyles.Float, Invariant, out float g))
                    return false;
                if (!float.TryParse(items[2], NumberStyles.Float, Invariant, out float b))
                    return false;
                if (!float.TryParse(items[3], NumberStyles.Float, Invariant, out float a))
                    return false;

                color = new Color(r, g, b, a);
                return true;
            }

            if (clean.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var items = SplitCsv(clean.Substring(3).Trim().TrimStart('(').TrimEnd(')'));
                if (items.Count < 3)
                    return false;

                if (!float.TryParse(items[0], NumberStyles.Float, Invariant, out float r))
                    return false;
                if (!float.TryParse(items[1], NumberStyles.Float, Invariant, out float g))
                    return false;
                if (!float.TryParse(items[2], NumberStyles.Float, Invariant, out float b))
                    return false;

                color = new Color(r, g, b, 1f);
                return true;
            }

            if (clean.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = clean.Substring(1);
                if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, Invariant, out int rgb))
                {
                    float r = ((rgb >> 16) & 0xFF) / 255f;
                    float g = ((rgb >> 8) & 0xFF) / 255f;
                    float b = (rgb & 0xFF) / 255f;
                    color = new Color(r, g, b, 1f);
                    return true;
                }

                if (hex.Length == 8 && int.TryParse(hex, NumberStyles.HexNumber, Invariant, out int rgba))
                {
                    float r = ((rgba >> 24) & 0xFF) / 255f;
                    float g = ((rgba >> 16) & 0xFF) / 255f;
                    float b = ((rgba >> 8) & 0xFF) / 255f;
                    float a = (rgba & 0xFF) / 255f;
                    color = new Color(r, g, b, a);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Static fields are skipped, and keys are normalized, so "Rate Over Time" and
        /// "rate_over_time" both reach the field named rateOverTime. The finished map is stored in
        /// FieldLookupCache before it is returned.
        /// </summary>
        private static Dictionary<string, FieldInfo> GetFieldLookup(Type type)
        {
            if (FieldLookupCache.TryGetValue(type, out var cached))
                return cached;

            var lookup = new Dictionary<string, FieldInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (field.IsStatic)
                    continue;

                lookup[NormalizeName(field.Name)] = field;
            }

            // Aliases are added after the real fields and overwrite any real field with the same
            // normalized key; a property named Rate therefore sets rateOverTime.
            if (type == typeof(MainModification))
            {
                AddAlias(lookup, type, "customSimulationSpace", nameof(MainModification.customSimulationSpaceRefPath));
                AddAlias(lookup, type, "randomizeRotationDirection", nameof(MainModification.flipRotation));
                AddAlias(lookup, type, "randomizedRotationDirection", nameof(MainModification.flipRotation));
            }

            if (type == typeof(EmissionModification))
            {
                AddAlias(lookup, type, "rate", nameof(EmissionModification.rateOverTime));
            }

            if (type == typeof(ShapeModification))
            {
                AddAlias(lookup, type, "shape", nameof(ShapeModification.shapeType));
                AddAlias(lookup, type, "randomizeDirection", nameof(ShapeModification.randomDirectionAmount));
                // nameof supplies only the string "meshId", and AddAlias looks that name up on
                // ShapeModification itself; the same applies to the renderer alias below.
                AddAlias(lookup, type, "mesh", nameof(MeshModification.meshId));
                AddAlias(lookup, type, "meshrenderer", nameof(ShapeModification.meshRendererRefPath));
                AddAlias(lookup, type, "skinnedmeshrenderer", nameof(ShapeModification.skinnedMeshRendererRefPath));
                AddAlias(lookup, type, "sprite", nameof(ShapeModification.spriteId));
                AddAlias(lookup, type, "spriterenderer", nameof(ShapeModification.spriteRendererRefPath));
                AddAlias(lookup, type, "texture", nameof(ShapeModification.textureId));
            }

            if (type == typeof(LightsModification))
            {
                AddAlias(lookup, type, "light", nameof(LightsModification.lightRefPath));
            }

            if (type == typeof(NoiseModification))
            {
                AddAlias(lookup, type, "octaves", nameof(NoiseModification.octaveCount));
            }

            if (type == typeof(LifetimeByEmitterSpeedModification))
            {
                AddAlias(lookup, type, "multiplier", nameof(LifetimeByEmitterSpeedModification.curve));
            }

            if (type == typeof(RotationOverLifetimeModification))
            {
                // angularVelocity maps to the z field, which EnsureSeparateAxesIfNeeded
                // deliberately leaves alone on rotation modules.
                AddAlias(lookup, type, "angularVelocity", nameof(RotationOverLifetimeModification.z));
            }

            if (type == typeof(RendererModification))
            {
                AddAlias(lookup, type, "material", nameof(RendererModification.materialId));
                AddAlias(lookup, type, "trailmaterial", nameof(RendererModification.trailMaterialId));
                AddAlias(lookup, type, "speedScale", nameof(RendererModification.velocityScale));
                AddAlias(lookup, type, "mesh", nameof(MeshModification.meshId));
            }

            FieldLookupCache[type] = lookup;
            return lookup;
        }

        /// <summary>
        /// An alias whose target field name is not found on the type is not added, so the alias
        /// text then falls back to normal name matching.
        /// </summary>
        private static void AddAlias(Dictionary<string, FieldInfo> map, Type type, string aliasName, string fieldName)
        {
            if (map == null || type == null)
                return;

            var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return;

            map[NormalizeName(aliasName)] = field;
        }

        /// <summary>
        /// Runs after a generic assignment. A field name ending in upper-case X, Y or Z, or the
        /// single letters x, y or z, turns on the target's separateAxes field when it has one;
        /// targets without it are left alone.
        /// </summary>
        private static void EnsureSeparateAxesIfNeeded(object target, string fieldName)
        {
            if (target == null || string.IsNullOrWhiteSpace(fieldName))
                return;

            if (!fieldName.EndsWith("X", StringComparison.Ordinal) &&
                !fieldName.EndsWith("Y", StringComparison.Ordinal) &&
                !fieldName.EndsWith("Z", StringComparison.Ordinal) &&
                !(fieldName.Length == 1 && "xyz".IndexOf(fieldName[0]) >= 0))
                return;

            // On the two rotation modules a Z or z field does not turn on separateAxes, so setting
            // only z, including through the angularVelocity alias, leaves that flag unchanged.
            if (fieldName.EndsWith("Z", StringComparison.OrdinalIgnoreCase) &&
                (target is RotationOverLifetimeModification || target is RotationBySpeedModification))
                return;

            var separateField = target.GetType().GetField("separateAxes", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (separateField == null)
                return;

            SetConditionalValue(target, separateField.Name, true);
        }

        /// <summary>
        /// Every assignment goes through here. The named field must hold a non-null object with
        /// fields named Enabled and Value; Enabled is set to true and Value to the given object. A
        /// missing field or a null holder makes the call do nothing, while a value of the wrong
        /// type for Value makes reflection throw.
        /// </summary>
        private static void SetConditionalValue(object target, string fieldName, object value)
        {
            if (target == null || string.IsNullOrWhiteSpace(fieldName))
                return;

            var field = target.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return;

            var current = field.GetValue(target);
            if (current == null)
                return;

            var enabledField = current.GetType().GetField("Enabled", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            var valueField = current.GetType().GetField("Value", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (enabledField == null || valueField == null)
                return;

            enabledField.SetValue(current, true);
            valueField.SetValue(current, value);
        }

        /// <summary>
        /// Used for the sub-emitter type: the text is parsed case-insensitively into Value's enum
        /// type, and text that names no member leaves the field untouched.
        /// </summary>
        private static void TrySetEnumValue(object target, string fieldName, string rawValue)
        {
            if (target == null || string.IsNullOrWhiteSpace(fieldName))
                return;

            var field = target.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return;

            var current = field.GetValue(target);
            if (current == null)
                return;

            var valueField = current.GetType().GetField("Value", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (valueField == null || !valueField.FieldType.IsEnum)
                return;

            string clean = TrimTrailingSemicolons(rawValue);
            if (!Enum.TryParse(valueField.FieldType, clean, true, out object enumValue))
                return;

            SetConditionalValue(target, fieldName, enumValue);
        }

        /// <summary>
        /// Tokens are split on ';', ',' and spaces after removing outer brackets or parentheses,
        /// and each one is prefixed with Inherit when it lacks it, so "[Color, Size]" gives
        /// InheritColor and InheritSize combined. Unknown tokens are ignored, and blank input gives
        /// InheritNothing.
        /// </summary>
        private static ParticleSystemSubEmitterProperties ParseSubEmitterProperties(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return ParticleSystemSubEmitterProperties.InheritNothing;

            string text = TrimTrailingSemicolons(raw).Trim();
            text = text.TrimStart('[').TrimEnd(']');
            text = text.TrimStart('(').TrimEnd(')');

            var tokens = text.Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
                return ParticleSystemSubEmitterProperties.InheritNothing;

            ParticleSystemSubEmitterProperties flags = ParticleSystemSubEmitterProperties.InheritNothing;
            foreach (var temp in tokens)
            {
                string token = temp.Trim();
                if (token.Length == 0)
                    continue;

                // None or Nothing anywhere in the list returns InheritNothing at once, discarding
                // flags collected from earlier tokens.
                if (token.Equals("None", StringComparison.OrdinalIgnoreCase) || token.Equals("Nothing", StringComparison.OrdinalIgnoreCase))
                    return ParticleSystemSubEmitterProperties.InheritNothing;

                string normalized = token;
                if (!normalized.StartsWith("Inherit", StringComparison.OrdinalIgnoreCase))
                    normalized = "Inherit" + normalized;

                if (Enum.TryParse(typeof(ParticleSystemSubEmitterProperties), normalized, true, out object value))
                    flags |= (ParticleSystemSubEmitterProperties)value;
            }

            return flags;
        }

        /// <summary>
        /// Splits on top-level semicolons into key=value pairs with case-insensitive keys; a
        /// repeated key keeps its last value. With continuation allowed, "count=2;
        /// CurveMax|keys=[(0,5),(1,1)]" keeps the curve text under count, because the second
        /// segment starts with Curve and is appended with "; ".
        /// </summary>
        private static Dictionary<string, string> ParseKeyValuePairs(string text, bool allowContinuation)
        {
            var kv = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(text))
                return kv;

            var segments = SplitBySemicolon(text);
            string currentKey = null;

            foreach (var temp in segments)
            {
                string segment = temp.Trim();
                if (segment.Length == 0)
                    continue;

                int equalsIndex = segment.IndexOf('=');
                // equalsIndex > 0 means a segment that starts with '=' is treated like text
                // without a key and can only be a continuation.
                if (equalsIndex > 0)
                {
                    string key = segment.Substring(0, equalsIndex).Trim();
                    string value = segment.Substring(equalsIndex + 1).Trim();

                    // Curve and gradient assignments contain '=' internally (for example keys=[...]).
                    if (allowContinuation && currentKey != null && IsContinuationToken(segment, key))
                    {
                        kv[currentKey] = kv[currentKey] + "; " + segment;
                    }
                    else
                    {
                        if (key.Length > 0)
                        {
                            kv[key] = value;
                            currentKey = key;
                        }
                    }
                    continue;
                }

                // A segment without '=' can only continue the previous value; without
                // continuation, or before any key has been seen, it is dropped.
                if (allowContinuation && currentKey != null)
                    kv[currentKey] = kv[currentKey] + "; " + segment;
            }

            return kv;
        }

        /// <summary>
        /// Segments beginning with Curve, Gradient or RandomColor always continue the previous
        /// value. Otherwise, a key candidate containing '|' or a space shows that the '=' belongs
        /// to inner curve or gradient syntax rather than starting a new key.
        /// </summary>
        private static bool IsContinuationToken(string trimmedSegment, string keyCandidate)
        {
            if (string.IsNullOrWhiteSpace(trimmedSegment) || string.IsNullOrWhiteSpace(keyCandidate))
                return false;

            if (trimmedSegment.StartsWith("Curve", StringComparison.OrdinalIgnoreCase))
                return true;
            if (trimmedSegment.StartsWith("Gradient", StringComparison.OrdinalIgnoreCase))
                return true;
            if (trimmedSegment.StartsWith("RandomColor", StringComparison.OrdinalIgnoreCase))
                return true;

            // Typical continuation text: "0, 1)" or "0, 1) GradientMax: Gradient(...)"
            return keyCandidate.IndexOf('|') >= 0 || keyCandidate.IndexOf(' ') >= 0;
        }

        /// <summary>
        /// Semicolons inside quotes, brackets or parentheses do not split, and a backslash keeps
        /// the next character, so "inherit=[Color;Size]; type=Death" gives two segments. Unmatched
        /// closing brackets never drive the depth below zero.
        /// </summary>
        private static List<string> SplitBySemicolon(string text)
        {
            var chunks = new List<string>();
            var token = new StringBuilder();

            int bracketDepth = 0;
            bool inString = false;
            char stringDelimiter = '\0';
            bool isEscaped = false;

            foreach (char c in text)
            {
                if (isEscaped)
                {
                    token.Append(c);
                    isEscaped = false;
                    continue;
                }

                if (c == '\\')
                {
                    token.Append(c);
                    isEscaped = true;
                    continue;
                }

                if (inString)
                {
                    token.Append(c);
                    if (c == stringDelimiter)
                        inString = false;
                    continue;
                }

                if (c == '"' || c == '\'')
                {
                    inString = true;
                    stringDelimiter = c;
                    token.Append(c);
                    continue;
                }

                if (c == '[' || c == '(')
                {
                    bracketDepth++;
                    token.Append(c);
                    continue;
                }

                if (c == ']' || c == ')')
                {
                    bracketDepth = Math.Max(0, bracketDepth - 1);
                    token.Append(c);
                    continue;
                }

                if (c == ';' && bracketDepth == 0)
                {
                    chunks.Add(token.ToString());
                    token.Clear();
                    continue;
                }

                token.Append(c);
            }

            if (token.Length > 0)
                chunks.Add(token.ToString());

            return chunks;
        }

        /// <summary>
        /// The last space-separated word must be an integer: "Burst 2" gives ("Burst", 2), while
        /// "Burst" or "Burst two" return false and leave baseName as the full name.
        /// </summary>
        private static bool TrySplitIndexedName(string name, out string baseName, out int? index)
        {
            baseName = name;
            index = null;

            if (string.IsNullOrWhiteSpace(name))
                return false;

            var parts = name.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                return false;

            if (int.TryParse(parts[parts.Length - 1], NumberStyles.Integer, Invariant, out int parsedIndex))
            {
                baseName = string.Join(" ", parts.Take(parts.Length - 1));
                index = parsedIndex;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The emit-from text is normalized, so "Volume Shell" becomes volumeshell. Without
        /// fallback, shapeType must be set and enabled; with it, the current Value is read even
        /// when not enabled. The normalized shape type name chooses the round, box or cone rules,
        /// and any other type returns false.
        /// </summary>
        private static bool TryApplyShapeEmitFrom(ShapeModification shape, string valueText, bool allowFallbackToCurrentShapeType)
        {
            if (shape == null)
                return false;

            string emitFrom = NormalizeName(CleanValue(valueText));
            if (string.IsNullOrWhiteSpace(emitFrom))
                return false;

            if (!allowFallbackToCurrentShapeType)
            {
                if (shape.shapeType == null || !shape.shapeType.Enabled)
                    return false;
            }

            // A null shapeType wrapper gives an empty name that matches no case, so the method
            // returns false.
            string shapeType = NormalizeName(shape.shapeType?.Value.ToString());

            switch (shapeType)
            {
                case "sphere":
                case "hemisphere":
                case "circle":
                case "donut":
                    return TryApplyRoundShapeEmitFrom(shape, emitFrom);

                case "box":
                case "boxshell":
                case "boxedge":
                    return TryApplyBoxEmitFrom(shape, emitFrom);

                case "cone":
                case "conevolume":
                case "coneshell":
                case "conevolumeshell":
                    return TryApplyConeEmitFrom(shape, emitFrom, shapeType);

                default:
                    return false;
            }
        }

        /// <summary>
        /// For round shapes, edge and shell set radiusThickness to 0 and area and volume set it to
        /// 1; any other value returns false.
        /// </summary>
        private static bool TryApplyRoundShapeEmitFrom(ShapeModification shape, string emitFrom)
        {
            switch (emitFrom)
            {
                case "edge":
                case "shell":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 0f);
                    return true;

                case "area":
                case "volume":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 1f);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Box emit-from values select the Box, BoxShell or BoxEdge shape type; the boxThickness
        /// assignment is reached only when that enum name fails to parse.
        /// </summary>
        private static bool TryApplyBoxEmitFrom(ShapeModification shape, string emitFrom)
        {
            switch (emitFrom)
            {
                case "volume":
                    if (TrySetShapeType(shape, nameof(ParticleSystemShapeType.Box)))
                        return true;
                    SetConditionalValue(shape, nameof(ShapeModification.boxThickness), Vector3.one);
                    return true;

                case "shell":
                    if (TrySetShapeType(shape, nameof(ParticleSystemShapeType.BoxShell)))
                        return true;
                    SetConditionalValue(shape, nameof(ShapeModification.boxThickness), Vector3.zero);
                    return true;

                case "edge":
                    if (TrySetShapeType(shape, nameof(ParticleSystemShapeType.BoxEdge)))
                        return true;
                    SetConditionalValue(shape, nameof(ShapeModification.boxThickness), Vector3.zero);
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Base and volume set radiusThickness to 1, the shell variants set it to 0, and each case
        /// then tries shape types from most to least specific. A plain "shell" keeps the current
        /// family: a ConeVolume shape becomes ConeVolumeShell, while Cone becomes ConeShell.
        /// </summary>
        private static bool TryApplyConeEmitFrom(ShapeModification shape, string emitFrom, string currentShapeType)
        {
            bool currentTypeIsVolumeFamily = currentShapeType == "conevolume" || currentShapeType == "conevolumeshell";

            switch (emitFrom)
            {
                case "base":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 1f);
                    return TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));

                case "volume":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 1f);
                    return TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeVolume)) ||
                           TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));

                case "baseshell":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 0f);
                    return TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeShell)) ||
                           TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));

                case "volumeshell":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 0f);
                    return TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeVolumeShell)) ||
                           TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeVolume)) ||
                           TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));

                case "shell":
                    SetConditionalValue(shape, nameof(ShapeModification.radiusThickness), 0f);
                    if (currentTypeIsVolumeFamily)
                    {
                        return TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeVolumeShell)) ||
                               TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeVolume)) ||
                               TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));
                    }

                    return TrySetShapeType(shape, nameof(ParticleSystemShapeType.ConeShell)) ||
                           TrySetShapeType(shape, nameof(ParticleSystemShapeType.Cone));

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true whenever the enum name parses, after writing it through
        /// SetConditionalValue; whether that write succeeded is not reported.
        /// </summary>
        private static bool TrySetShapeType(ShapeModification shape, string enumName)
        {
            if (shape == null || string.IsNullOrWhiteSpace(enumName))
                return false;

            if (!Enum.TryParse(typeof(ParticleSystemShapeType), enumName, true, out object parsedType))
                return false;

            SetConditionalValue(shape, nameof(ShapeModification.shapeType), parsedType);
            return true;
        }

        /// <summary>
        /// The index carried by the name wins over an index= key, which wins over the fallback:
        /// "Transform 3" with index=1 gives 3.
        /// </summary>
        private static int GetIndex(int? indexFromName, Dictionary<string, string> kv, int fallback)
        {
            if (indexFromName.HasValue)
                return indexFromName.Value;

            if (kv != null && kv.TryGetValue("index", out var indexRaw) && int.TryParse(TrimTrailingSemicolons(indexRaw), NumberStyles.Integer, Invariant, out int parsed))
                return parsed;

            return fallback;
        }

        /// <summary>
        /// Pads with default(T), which is null for reference types; the callers replace such slots
        /// with new objects through ??.
        /// </summary>
        private static void EnsureListSize<T>(List<T> list, int size)
        {
            if (list == null)
                return;

            while (list.Count < size)
                list.Add(default(T));
        }

        /// <summary>
        /// Key/value text yields the id, then refPath, then name, else the first value the
        /// dictionary yields, so "id=spark; description=glow" gives "spark". Plain text is cleaned
        /// and returned as is, and "null" gives null.
        /// </summary>
        private static string ParseStringValue(string valueText)
        {
            if (string.IsNullOrWhiteSpace(valueText))
                return null;

            string v = TrimTrailingSemicolons(valueText);
            if (string.Equals(v, "null", StringComparison.OrdinalIgnoreCase))
                return null;

            var kv = ParseKeyValuePairs(v, false);
            if (kv.Count > 0)
            {
                if (kv.TryGetValue("id", out var id))
                    return CleanValue(id);
                if (kv.TryGetValue("refPath", out var refPath))
                    return CleanValue(refPath);
                if (kv.TryGetValue("name", out var name))
                    return CleanValue(name);
                return CleanValue(kv.Values.First());
            }

            return CleanValue(v);
        }

        /// <summary>
        /// Removes trailing semicolons and surrounding whitespace, maps "null" in any case to null,
        /// and strips one pair of matching outer quotes, so "'abc';" becomes abc. Mismatched quotes
        /// are kept.
        /// </summary>
        private static string CleanValue(string raw)
        {
            if (raw == null)
                return null;

            string text = TrimTrailingSemicolons(raw).Trim();
            if (string.Equals(text, "null", StringComparison.OrdinalIgnoreCase))
                return null;

            if (text.Length >= 2)
            {
                if ((text[0] == '"' && text[text.Length - 1] == '"') || (text[0] == '\'' && text[text.Length - 1] == '\''))
                    text = text.Substring(1, text.Length - 2);
            }

            return text;
        }

        /// <summary>
        /// Returns every number found by FloatRegex in order, for example 1 and 3 from "Random(1,
        /// 3)"; blank text gives an empty list.
        /// </summary>
        private static List<float> ExtractFloats(string text)
        {
            var values = new List<float>();
            if (string.IsNullOrWhiteSpace(text))
                return values;

            foreach (Match m in FloatRegex.Matches(text))
            {
                if (float.TryParse(m.Value, NumberStyles.Float, Invariant, out float f))
                    values.Add(f);
            }

            return values;
        }

        /// <summary>
        /// "(0, 1), (0.5, 2)" yields keys at times 0 and 0.5 built from time and value only. Tuples
        /// with fewer than two parts or unparsable numbers are skipped, and extra parts are
        /// ignored.
        /// </summary>
        private static List<Keyframe> ParseKeyframes(string content)
        {
            var keys = new List<Keyframe>();
            if (string.IsNullOrWhiteSpace(content))
                return keys;

            foreach (var tuple in ExtractTuples(content))
            {
                var parts = SplitCsv(tuple);
                if (parts.Count < 2)
                    continue;

                if (!float.TryParse(parts[0], NumberStyles.Float, Invariant, out float t))
                    continue;
                if (!float.TryParse(parts[1], NumberStyles.Float, Invariant, out float v))
                    continue;

                keys.Add(new Keyframe(t, v));
            }

            return keys;
        }

        /// <summary>
        /// Returns the contents of top-level parentheses only, so "(0, rgb(1,0,0)), (1, a(0))"
        /// yields "0, rgb(1,0,0)" and "1, a(0)". Text outside parentheses is ignored, and an
        /// unclosed tuple is dropped.
        /// </summary>
        private static List<string> ExtractTuples(string content)
        {
            var tuples = new List<string>();
            if (string.IsNullOrWhiteSpace(content))
                return tuples;

            int depth = 0;
            int tupleStart = -1;

            for (int i = 0; i < content.Length; i++)
            {
                char c = content[i];
                if (c == '(')
                {
                    if (depth == 0)
                        tupleStart = i + 1;
                    depth++;
                    continue;
                }

                if (c == ')')
                {
                    depth--;
                    if (depth == 0 && tupleStart >= 0)
                    {
                        tuples.Add(content.Substring(tupleStart, i - tupleStart));
                        tupleStart = -1;
                    }
                }
            }

            return tuples;
        }

        /// <summary>
        /// Commas inside parentheses do not split, so "0, rgba(1,0,0,1)" gives "0" and
        /// "rgba(1,0,0,1)". Square brackets are not tracked here, and each part is trimmed.
        /// </summary>
        private static List<string> SplitCsv(string content)
        {
            var parts = new List<string>();
            if (string.IsNullOrWhiteSpace(content))
                return parts;

            var token = new StringBuilder();
            int bracketDepth = 0;

            foreach (char c in content)
            {
                if (c == '(')
                {
                    bracketDepth++;
                    token.Append(c);
                    continue;
                }

                if (c == ')')
                {
                    bracketDepth = Math.Max(0, bracketDepth - 1);
                    token.Append(c);
                    continue;
                }

                if (c == ',' && bracketDepth == 0)
                {
                    parts.Add(token.ToString().Trim());
                    token.Clear();
                    continue;
                }

                token.Append(c);
            }

            if (token.Length > 0)
                parts.Add(token.ToString().Trim());

            return parts;
        }

        /// <summary>
        /// Finds the token, then the next '|' after it; the segment runs from after that pipe to
        /// the nearest following known token. "CurveMin|keys=[(0,0)] CurveMax|keys=[(0,1)]" gives
        /// the min segment "keys=[(0,0)]". endIndex is where that next token begins, or the text
        /// length.
        /// </summary>
        private static bool TryExtractCurveToken(string text, string token, out string segment, out int endIndex)
        {
            segment = string.Empty;
            endIndex = 0;

            int tokenIndex = IndexOfIgnoreCase(text, token);
            if (tokenIndex < 0)
                return false;

            // Without a pipe, the character right after the token is skipped, for example the ':'
            // in "Gradient: ...".
            int pipe = text.IndexOf('|', tokenIndex + token.Length);
            if (pipe < 0)
                pipe = tokenIndex + token.Length;

            int start = pipe + 1;
            int next = FindNextToken(text, start, new[] { "CurveMin", "CurveMax", "GradientMin", "GradientMax", "Curve", "Gradient", "RandomColor" });
            endIndex = next >= 0 ? next : text.Length;
            segment = text.Substring(start, endIndex - start).Trim();
            return true;
        }

        /// <summary>
        /// Like TryExtractCurveToken, but the value starts after the first '=' following the token
        /// and stops only at TwoCurvesMax, so "TwoCurvesMin=keys=[...] TwoCurvesMax=..." gives
        /// "keys=[...]".
        /// </summary>
        private static bool TryExtractValue(string text, string token, out string segment, out int endIndex)
        {
            segment = string.Empty;
            endIndex = 0;

            int tokenIndex = IndexOfIgnoreCase(text, token);
            if (tokenIndex < 0)
                return false;

            int equals = text.IndexOf('=', tokenIndex + token.Length);
            if (equals < 0)
                equals = tokenIndex + token.Length;

            int start = equals + 1;
            int next = FindNextToken(text, start, new[] { "TwoCurvesMax" });
            endIndex = next >= 0 ? next : text.Length;
            segment = text.Substring(start, endIndex - start).Trim();
            return true;
        }

        /// <summary>
        /// Returns the earliest position of any of the tokens at or after startIndex, or -1.
        /// Because Curve also matches at the start of CurveMax, the earliest position still marks
        /// where the next token begins.
        /// </summary>
        private static int FindNextToken(string text, int startIndex, string[] tokens)
        {
            int best = -1;
            foreach (var token in tokens)
            {
                int idx = IndexOfIgnoreCase(text, token, startIndex);
                if (idx < 0)
                    continue;

                if (best < 0 || idx < best)
                    best = idx;
            }

            return best;
        }

        private static int IndexOfIgnoreCase(string text, string token, int startIndex = 0)
        {
            return text.IndexOf(token, startIndex, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the same rules as simple bool values: true or false in any case, or "1" and "0". A
        /// missing key returns false with value false.
        /// </summary>
        private static bool TryParseBool(Dictionary<string, string> kv, string key, out bool value)
        {
            value = false;
            if (kv == null || !kv.TryGetValue(key, out var raw))
                return false;

            string text = TrimTrailingSemicolons(raw);
            if (bool.TryParse(text, out var parsed))
            {
                value = parsed;
                return true;
            }

            if (text == "1") { value = true; return true; }
            if (text == "0") { value = false; return true; }
            return false;
        }

        /// <summary>
        /// Missing keys and unparsable text both return false; numbers are read with the invariant
        /// culture after trailing semicolons are removed.
        /// </summary>
        private static bool TryParseFloat(Dictionary<string, string> kv, string key, out float value)
        {
            value = 0f;
            if (kv == null || !kv.TryGetValue(key, out var raw))
                return false;

            return float.TryParse(TrimTrailingSemicolons(raw), NumberStyles.Float, Invariant, out value);
        }

        private static bool TryParseInt(Dictionary<string, string> kv, string key, out int value)
        {
            value = 0;
            if (kv == null || !kv.TryGetValue(key, out var raw))
                return false;

            return int.TryParse(TrimTrailingSemicolons(raw), NumberStyles.Integer, Invariant, out value);
        }

        /// <summary>
        /// Values outside the short range, such as 40000, fail to parse and return false.
        /// </summary>
        private static bool TryParseShort(Dictionary<string, string> kv, string key, out short value)
        {
            value = 0;
            if (kv == null || !kv.TryGetValue(key, out var raw))
                return false;

            return short.TryParse(TrimTrailingSemicolons(raw), NumberStyles.Integer, Invariant, out value);
        }

        /// <summary>
        /// Cuts the line at '#' or '//' found outside quotes, trimming trailing whitespace; inside
        /// quotes a backslash escapes the next character. "time=0.5; // first" becomes "time=0.5;".
        /// </summary>
        private static string StripInlineComments(string line)
        {
            bool inString = false;
            bool escaped = false;
            char delimiter = '\0';

            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];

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
                        continue;
                    }

                    if (c == delimiter)
                        inString = false;

                    continue;
                }

                if (c == '"' || c == '\'')
                {
                    inString = true;
                    delimiter = c;
                    continue;
                }

                if (c == '#')
                    return line.Substring(0, i).TrimEnd();

                if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                    return line.Substring(0, i).TrimEnd();
            }

            return line;
        }

        /// <summary>
        /// Tabs and spaces each count as one, so indentation is compared only by character count.
        /// </summary>
        private static int CountIndent(string line)
        {
            int indent = 0;
            foreach (char c in line)
            {
                if (c != '\t' && c != ' ')
                    break;
                indent++;
            }

            return indent;
        }

        /// <summary>
        /// Continues from the depth carried over from earlier physical lines, ignores brackets
        /// inside quotes, and never goes below zero; quote state does not carry over between calls.
        /// </summary>
        private static int UpdateBracketDepth(string text, int depth)
        {
            bool inString = false;
            char stringDelimiter = '\0';
            bool escaped = false;

            foreach (char c in text)
            {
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
                        continue;
                    }

                    if (c == stringDelimiter)
                        inString = false;
                    continue;
                }

                if (c == '"' || c == '\'')
                {
                    inString = true;
                    stringDelimiter = c;
                    continue;
                }

                if (c == '[' || c == '(')
                    depth++;
                else if (c == ']' || c == ')')
                    depth = Math.Max(0, depth - 1);
            }

            return depth;
        }

        /// <summary>
        /// Text with open brackets is never complete. Otherwise the line is complete when it ends
        /// in ';' or ':', or when it neither starts with '-' nor contains ':'. A property line such
        /// as "- Start Speed: 5" without ';' therefore keeps absorbing following lines until one
        /// ends the entry.
        /// </summary>
        private static bool IsLogicalLineComplete(string text, int bracketDepth)
        {
            if (bracketDepth > 0)
                return false;

            string trimmed = text.Trim();
            if (trimmed.Length == 0)
                return false;

            if (trimmed.EndsWith(";", StringComparison.Ordinal) || trimmed.EndsWith(":", StringComparison.Ordinal))
                return true;

            // Keep non-property lines so module/list markers still trigger parsing.
            if (!trimmed.StartsWith("-", StringComparison.Ordinal) && !trimmed.Contains(":", StringComparison.Ordinal))
                return true;

            return false;
        }

        /// <summary>
        /// "2;;" and "2 ; ;" both become "2"; null or blank input gives an empty string rather than
        /// null.
        /// </summary>
        private static string TrimTrailingSemicolons(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            string trimmed = text.Trim();
            while (trimmed.EndsWith(";", StringComparison.Ordinal))
                trimmed = trimmed.Substring(0, trimmed.Length - 1).TrimEnd();

            return trimmed;
        }

        /// <summary>
        /// "- X: 1" becomes "X: 1", while "-1" is left unchanged because the dash is not followed
        /// by whitespace.
        /// </summary>
        private static string TrimLeadingBullet(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            string t = text.Trim();
            if (t.Length >= 2 && t[0] == '-' && char.IsWhiteSpace(t[1]))
                return t.Substring(1).TrimStart();

            return t;
        }

        /// <summary>
        /// Keeps only letters and digits, lower-cased: "3D Start-Size" becomes "3dstartsize". Names
        /// and aliases are compared in this form throughout.
        /// </summary>
        private static string NormalizeName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return string.Empty;

            var sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                if (char.IsLetterOrDigit(c))
                    sb.Append(char.ToLowerInvariant(c));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Matches "Emit From", "emitFrom" and "emit_from" alike.
        /// </summary>
        private static bool IsEmitFromProperty(string propertyName)
        {
            return NormalizeName(propertyName) == "emitfrom";
        }

        /// <summary>
        /// Compares normalized forms, so "3D Start Size" matches "3DStartSize", and the size and
        /// rotation names written with 3D at the end are accepted too.
        /// </summary>
        private static bool Is3DStartBlock(string propertyName, string expected)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return false;

            string normalized = NormalizeName(propertyName);
            string normalizedExpected = NormalizeName(expected);
            if (normalized == normalizedExpected)
                return true;

            // Common AI/user variants:
            if (expected.Equals("3DStartSize", StringComparison.OrdinalIgnoreCase) && normalized == "startsize3d")
                return true;

            if (expected.Equals("3DStartRotation", StringComparison.OrdinalIgnoreCase) && normalized == "startrotation3d")
                return true;

            return false;
        }
    }
}
