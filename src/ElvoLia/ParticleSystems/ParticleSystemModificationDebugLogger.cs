/*
 * Turns a ParticleSystemModification tree into an indented, multi-line text dump for debugging.
 * The entry overload visits each non-null module in a fixed order and hands it to the overload
 * matching that module's type. Overloads for modules that hold lists call further overloads for
 * every element, so the nesting of the output follows the nesting of the objects. Every overload
 * follows one contract: a header at depth tabs, one "label: value" line per printable field at
 * depth+1, list elements at depth+2, and trailing whitespace trimmed so a caller can AppendLine
 * the result. The printNotEnabled flag is never read here; it is only passed on to every field and
 * nested call.
 */
using System.Text;

namespace ElvoLia.ParticleSystems
{
	/// <summary>
	/// Holds no fields, so the text each overload produces depends only on its arguments and on
	/// what the fields' own ToString(bool) calls return. Nothing here writes to a log or console.
	/// The caller decides where the returned string goes, and any overload can be called on its own
	/// to dump a single module or list element.
	/// </summary>
	internal static class ParticleSystemModificationDebugLogger
	{
		/// <summary>
		/// Root of the dump. The modification argument itself must be non-null, because the first
		/// module access would throw NullReferenceException. A null module is skipped with no
		/// header at all. For example, with depth 0 and only main and emission set, the result
		/// starts with "ParticleSystemModification:", then "\tMainModuleModification:" with its
		/// fields at two tabs, then "\tEmissionModification:" laid out the same way. With every
		/// module null, the result is the bare header line.
		/// </summary>
		internal static string ToString(ParticleSystemModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        // Tab prefix for this call's own header. Each module below adds one level by being
	        // called with depth+1, so a caller passing depth 2 shifts the whole tree two tabs to
	        // the right without any other change.
	        string t = DepthToTabs(depth);
	        // Uses nameof, so a rename of ParticleSystemModification also renames this header. The
	        // interpolated part contributes only the tabs, so this line is the header text
	        // followed by a line break.
	        sb.AppendLine($"{t}"+nameof(ParticleSystemModification)+":");
	        
	        // Modules are written in the order of these statements, main first and renderer last,
	        // and reordering the statements reorders the log. Each nested result has already had
	        // its trailing newline trimmed, so this AppendLine adds exactly one line break and no
	        // blank lines appear between module blocks.
	        if (modification.main != null) sb.AppendLine(ToString(modification.main, printNotEnabled, depth+1));
	        // Emission is written directly after main, even though its overload sits near the end
	        // of this class. Where an overload is placed in the file has no effect on output
	        // order; only the order of these calls matters.
	        if (modification.emission != null) sb.AppendLine(ToString(modification.emission, printNotEnabled, depth+1));
	        // Shape comes third, before any of the over-lifetime modules. Every module here uses
	        // the same guard-then-append shape, so a new module needs both a null check here and a
	        // matching overload, or it silently never appears.
	        if (modification.shape != null) sb.AppendLine(ToString(modification.shape, printNotEnabled, depth+1));
	        if (modification.velocityOverLifetime != null) sb.AppendLine(ToString(modification.velocityOverLifetime, printNotEnabled, depth+1));
	        if (modification.limitVelocityOverLifetime != null) sb.AppendLine(ToString(modification.limitVelocityOverLifetime, printNotEnabled, depth+1));
	        if (modification.inheritVelocity != null) sb.AppendLine(ToString(modification.inheritVelocity, printNotEnabled, depth+1));
	        if (modification.lifetimeByEmitterSpeed != null) sb.AppendLine(ToString(modification.lifetimeByEmitterSpeed, printNotEnabled, depth+1));
	        if (modification.forceOverLifetime != null) sb.AppendLine(ToString(modification.forceOverLifetime, printNotEnabled, depth+1));
	        // A module that is non-null but has no field yielding text still contributes its
	        // header line. The dump therefore distinguishes an absent module (no line) from a
	        // present but empty one (header only).
	        if (modification.colorOverLifetime != null) sb.AppendLine(ToString(modification.colorOverLifetime, printNotEnabled, depth+1));
	        if (modification.colorBySpeed != null) sb.AppendLine(ToString(modification.colorBySpeed, printNotEnabled, depth+1));
	        if (modification.sizeOverLifetime != null) sb.AppendLine(ToString(modification.sizeOverLifetime, printNotEnabled, depth+1));
	        if (modification.sizeBySpeed != null) sb.AppendLine(ToString(modification.sizeBySpeed, printNotEnabled, depth+1));
	        if (modification.rotationOverLifetime != null) sb.AppendLine(ToString(modification.rotationOverLifetime, printNotEnabled, depth+1));
	        if (modification.rotationBySpeed != null) sb.AppendLine(ToString(modification.rotationBySpeed, printNotEnabled, depth+1));
	        // The call picks its overload from the static type of the field, so each module field
	        // must have a matching ToString overload in this class. Otherwise the compiler cannot
	        // resolve the call.
	        if (modification.externalForces != null) sb.AppendLine(ToString(modification.externalForces, printNotEnabled, depth+1));
	        if (modification.noise != null) sb.AppendLine(ToString(modification.noise, printNotEnabled, depth+1));
	        // Collision, and later trigger, subEmitters, textureSheetAnimation, emission and
	        // renderer, can return much longer blocks than flat modules. Their overloads append
	        // list elements two levels below the module header, so these blocks reach depth+3
	        // relative to this root.
	        if (modification.collision != null) sb.AppendLine(ToString(modification.collision, printNotEnabled, depth+1));
	        if (modification.trigger != null) sb.AppendLine(ToString(modification.trigger, printNotEnabled, depth+1));
	        // The sub-emitters module holds its own list. Each element is rendered by the
	        // SubEmitterModification overload, not by this method, so this call sees the whole
	        // list as one trimmed block.
	        if (modification.subEmitters != null) sb.AppendLine(ToString(modification.subEmitters, printNotEnabled, depth+1));
	        if (modification.textureSheetAnimation != null) sb.AppendLine(ToString(modification.textureSheetAnimation, printNotEnabled, depth+1));
	        if (modification.lights != null) sb.AppendLine(ToString(modification.lights, printNotEnabled, depth+1));
	        if (modification.trails != null) sb.AppendLine(ToString(modification.trails, printNotEnabled, depth+1));
	        // Once customData is non-null, it always writes the custom1: and custom2: label lines,
	        // even when both streams are null. A present but otherwise empty customData therefore
	        // still produces at least three lines.
	        if (modification.customData != null) sb.AppendLine(ToString(modification.customData, printNotEnabled, depth+1));
	        // Renderer closes the dump, and its block ends with its last printable scalar rather
	        // than with its mesh list. That list sits in the middle of the renderer's fields.
	        if (modification.renderer != null) sb.AppendLine(ToString(modification.renderer, printNotEnabled, depth+1));
	        
	        // TrimEnd removes the line break left by the last AppendLine, along with any trailing
	        // spaces or tabs of the last value, so the caller controls line breaks. With all
	        // modules null, only the header text remains, without a line break.
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Main has no enabled field, so once non-null it is printed with whatever fields yield
        /// text. Each property follows the same two steps: ask the field for its text, then write
        /// "label: text" at depth+1 only if that text is neither null nor empty. Properties with no
        /// text leave no trace in the output.
        /// </summary>
        internal static string ToString(MainModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        // t0 indents the header and t indents the field lines one level deeper. With depth 1,
	        // t0 is one tab and t is two, so fields sit visibly under their module header.
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        // The header is a fixed literal, not nameof(MainModification), so it reads
	        // MainModuleModification and does not follow a rename of the type. Searches of the
	        // dump for this block must use this spelling.
	        sb.AppendLine($"{t0}MainModuleModification:");
	        
	        // The null-conditional call yields null when cullingMode itself is null, so an unset
	        // field prints nothing. A field whose ToString(printNotEnabled) returns an empty
	        // string is skipped the same way. Whatever a field returns as empty is left out
	        // entirely, with no placeholder line.
	        string cullingMode = modification.cullingMode?.ToString(printNotEnabled);
	        // The value is inserted verbatim after ": ". If a field's text contains line breaks,
	        // only its first line carries the indent, and later lines start at column zero of the
	        // dump.
	        if (!string.IsNullOrEmpty(cullingMode)) sb.AppendLine($"{t}cullingMode: {cullingMode}");
	        // The label drops the RefPath suffix. The member is customSimulationSpaceRefPath, but
	        // the line reads customSimulationSpace, so the dump cannot be searched by member name
	        // for this field.
	        string customSimulationSpace = modification.customSimulationSpaceRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(customSimulationSpace)) sb.AppendLine($"{t}customSimulationSpace: {customSimulationSpace}");
	        // duration, emitterVelocity and emitterVelocityMode print independently. A velocity
	        // line can appear without a mode line and the reverse, because no field is checked
	        // against another.
	        string duration = modification.duration?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(duration)) sb.AppendLine($"{t}duration: {duration}");
	        string emitterVelocity = modification.emitterVelocity?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(emitterVelocity)) sb.AppendLine($"{t}emitterVelocity: {emitterVelocity}");
	        string emitterVelocityMode = modification.emitterVelocityMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(emitterVelocityMode)) sb.AppendLine($"{t}emitterVelocityMode: {emitterVelocityMode}");
	        string flipRotation = modification.flipRotation?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(flipRotation)) sb.AppendLine($"{t}flipRotation: {flipRotation}");
	        // gravityModifier and gravityModifierMultiplier are separate fields. Both lines appear
	        // when both yield text, and this method neither combines them nor checks one against
	        // the other. The same holds for every value-and-multiplier pair below.
	        string gravityModifier = modification.gravityModifier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(gravityModifier)) sb.AppendLine($"{t}gravityModifier: {gravityModifier}");
	        string gravityModifierMultiplier = modification.gravityModifierMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(gravityModifierMultiplier)) sb.AppendLine($"{t}gravityModifierMultiplier: {gravityModifierMultiplier}");
	        // gravitySource sits between the gravity pair and loop purely because of statement
	        // order. Moving lines here changes only where the line appears in the dump.
	        string gravitySource = modification.gravitySource?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(gravitySource)) sb.AppendLine($"{t}gravitySource: {gravitySource}");
	        string loop = modification.loop?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(loop)) sb.AppendLine($"{t}loop: {loop}");
	        string maxParticles = modification.maxParticles?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxParticles)) sb.AppendLine($"{t}maxParticles: {maxParticles}");
	        string playOnAwake = modification.playOnAwake?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(playOnAwake)) sb.AppendLine($"{t}playOnAwake: {playOnAwake}");
	        string prewarm = modification.prewarm?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(prewarm)) sb.AppendLine($"{t}prewarm: {prewarm}");
	        string useAutoRandomSeed = modification.useAutoRandomSeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useAutoRandomSeed)) sb.AppendLine($"{t}useAutoRandomSeed: {useAutoRandomSeed}");
	        // randomSeed prints whenever it yields text, regardless of what useAutoRandomSeed
	        // holds. This method never relates one field to another.
	        string randomSeed = modification.randomSeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(randomSeed)) sb.AppendLine($"{t}randomSeed: {randomSeed}");
	        // ringBufferLoopRange is printed before ringBufferMode, so in the dump the range can
	        // appear without any mode line, or ahead of it.
	        string ringBufferLoopRange = modification.ringBufferLoopRange?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(ringBufferLoopRange)) sb.AppendLine($"{t}ringBufferLoopRange: {ringBufferLoopRange}");
	        string ringBufferMode = modification.ringBufferMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(ringBufferMode)) sb.AppendLine($"{t}ringBufferMode: {ringBufferMode}");
	        string scalingMode = modification.scalingMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(scalingMode)) sb.AppendLine($"{t}scalingMode: {scalingMode}");
	        string simulationSpace = modification.simulationSpace?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(simulationSpace)) sb.AppendLine($"{t}simulationSpace: {simulationSpace}");
	        string simulationSpeed = modification.simulationSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(simulationSpeed)) sb.AppendLine($"{t}simulationSpeed: {simulationSpeed}");
	        string startColor = modification.startColor?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startColor)) sb.AppendLine($"{t}startColor: {startColor}");
	        string startDelay = modification.startDelay?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startDelay)) sb.AppendLine($"{t}startDelay: {startDelay}");
	        string startDelayMultiplier = modification.startDelayMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startDelayMultiplier)) sb.AppendLine($"{t}startDelayMultiplier: {startDelayMultiplier}");
	        string startLifetime = modification.startLifetime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startLifetime)) sb.AppendLine($"{t}startLifetime: {startLifetime}");
	        string startLifetimeMultiplier = modification.startLifetimeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startLifetimeMultiplier)) sb.AppendLine($"{t}startLifetimeMultiplier: {startLifetimeMultiplier}");
	        // The start rotation fields print in a fixed sequence: the overall value, the 3D flag
	        // and the overall multiplier, then X, Y and Z, each followed by its own multiplier.
	        // All are printed whatever the 3D flag says.
	        string startRotation = modification.startRotation?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotation)) sb.AppendLine($"{t}startRotation: {startRotation}");
	        string startRotation3D = modification.startRotation3D?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotation3D)) sb.AppendLine($"{t}startRotation3D: {startRotation3D}");
	        string startRotationMultiplier = modification.startRotationMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationMultiplier)) sb.AppendLine($"{t}startRotationMultiplier: {startRotationMultiplier}");
	        string startRotationX = modification.startRotationX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationX)) sb.AppendLine($"{t}startRotationX: {startRotationX}");
	        string startRotationXMultiplier = modification.startRotationXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationXMultiplier)) sb.AppendLine($"{t}startRotationXMultiplier: {startRotationXMultiplier}");
	        string startRotationY = modification.startRotationY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationY)) sb.AppendLine($"{t}startRotationY: {startRotationY}");
	        string startRotationYMultiplier = modification.startRotationYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationYMultiplier)) sb.AppendLine($"{t}startRotationYMultiplier: {startRotationYMultiplier}");
	        string startRotationZ = modification.startRotationZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationZ)) sb.AppendLine($"{t}startRotationZ: {startRotationZ}");
	        string startRotationZMultiplier = modification.startRotationZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startRotationZMultiplier)) sb.AppendLine($"{t}startRotationZMultiplier: {startRotationZMultiplier}");
	        // Start size uses the same sequence as start rotation: overall, 3D flag, overall
	        // multiplier, then each axis followed by its multiplier.
	        string startSize = modification.startSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSize)) sb.AppendLine($"{t}startSize: {startSize}");
	        string startSize3D = modification.startSize3D?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSize3D)) sb.AppendLine($"{t}startSize3D: {startSize3D}");
	        string startSizeMultiplier = modification.startSizeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeMultiplier)) sb.AppendLine($"{t}startSizeMultiplier: {startSizeMultiplier}");
	        string startSizeX = modification.startSizeX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeX)) sb.AppendLine($"{t}startSizeX: {startSizeX}");
	        string startSizeXMultiplier = modification.startSizeXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeXMultiplier)) sb.AppendLine($"{t}startSizeXMultiplier: {startSizeXMultiplier}");
	        string startSizeY = modification.startSizeY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeY)) sb.AppendLine($"{t}startSizeY: {startSizeY}");
	        string startSizeYMultiplier = modification.startSizeYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeYMultiplier)) sb.AppendLine($"{t}startSizeYMultiplier: {startSizeYMultiplier}");
	        string startSizeZ = modification.startSizeZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeZ)) sb.AppendLine($"{t}startSizeZ: {startSizeZ}");
	        string startSizeZMultiplier = modification.startSizeZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSizeZMultiplier)) sb.AppendLine($"{t}startSizeZMultiplier: {startSizeZMultiplier}");
	        // startSpeed and its multiplier are the last value pair before the two behaviour
	        // fields that end the list.
	        string startSpeed = modification.startSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSpeed)) sb.AppendLine($"{t}startSpeed: {startSpeed}");
	        string startSpeedMultiplier = modification.startSpeedMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startSpeedMultiplier)) sb.AppendLine($"{t}startSpeedMultiplier: {startSpeedMultiplier}");
	        // stopAction and useUnscaledTime close the list. A new main-module property needs its
	        // own local and guarded AppendLine here, or it never appears in the dump.
	        string stopAction = modification.stopAction?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(stopAction)) sb.AppendLine($"{t}stopAction: {stopAction}");
	        string useUnscaledTime = modification.useUnscaledTime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useUnscaledTime)) sb.AppendLine($"{t}useUnscaledTime: {useUnscaledTime}");
	        
	        // Same trimming as every overload. A MainModification with no printable fields returns
	        // only its indented header, which the root still appends.
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Unlike main, shape begins with an enabled field. Like every field, enabled prints only
        /// when it yields text, so a shape block may list settings with no enabled line above them.
        /// </summary>
        internal static string ToString(ShapeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        // The nameof-based header keeps this block's title equal to the type name. For this
	        // and every later overload, only main uses a literal.
	        sb.AppendLine($"{t0}"+nameof(ShapeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string shapeType = modification.shapeType?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(shapeType)) sb.AppendLine($"{t}shapeType: {shapeType}");
	        string meshShapeType = modification.meshShapeType?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshShapeType)) sb.AppendLine($"{t}meshShapeType: {meshShapeType}");
	        // The three renderer references print under shortened labels: meshRendererRefPath as
	        // meshRenderer, skinnedMeshRendererRefPath as skinnedMeshRenderer, and
	        // spriteRendererRefPath as spriteRenderer.
	        string meshRenderer = modification.meshRendererRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshRenderer)) sb.AppendLine($"{t}meshRenderer: {meshRenderer}");
	        string skinnedMeshRenderer = modification.skinnedMeshRendererRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(skinnedMeshRenderer)) sb.AppendLine($"{t}skinnedMeshRenderer: {skinnedMeshRenderer}");
	        // spriteId and textureId likewise print as sprite and texture. The value is whatever
	        // the id field's ToString returns; nothing is looked up or resolved here.
	        string sprite = modification.spriteId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sprite)) sb.AppendLine($"{t}sprite: {sprite}");
	        string spriteRenderer = modification.spriteRendererRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(spriteRenderer)) sb.AppendLine($"{t}spriteRenderer: {spriteRenderer}");
	        string texture = modification.textureId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(texture)) sb.AppendLine($"{t}texture: {texture}");
	        // The texture clip, UV and colour options all print independently of whether texture
	        // itself yielded a line.
	        string textureClipChannel = modification.textureClipChannel?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureClipChannel)) sb.AppendLine($"{t}textureClipChannel: {textureClipChannel}");
	        string textureClipThreshold = modification.textureClipThreshold?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureClipThreshold)) sb.AppendLine($"{t}textureClipThreshold: {textureClipThreshold}");
	        string textureUVChannel = modification.textureUVChannel?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureUVChannel)) sb.AppendLine($"{t}textureUVChannel: {textureUVChannel}");
	        string textureColorAffectsParticles = modification.textureColorAffectsParticles?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureColorAffectsParticles)) sb.AppendLine($"{t}textureColorAffectsParticles: {textureColorAffectsParticles}");
	        string textureAlphaAffectsParticles = modification.textureAlphaAffectsParticles?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureAlphaAffectsParticles)) sb.AppendLine($"{t}textureAlphaAffectsParticles: {textureAlphaAffectsParticles}");
	        string textureBilinearFiltering = modification.textureBilinearFiltering?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureBilinearFiltering)) sb.AppendLine($"{t}textureBilinearFiltering: {textureBilinearFiltering}");
	        string useMeshColors = modification.useMeshColors?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useMeshColors)) sb.AppendLine($"{t}useMeshColors: {useMeshColors}");
	        // meshMaterialIndex prints whenever it yields text, independent of the
	        // useMeshMaterialIndex line above it.
	        string useMeshMaterialIndex = modification.useMeshMaterialIndex?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useMeshMaterialIndex)) sb.AppendLine($"{t}useMeshMaterialIndex: {useMeshMaterialIndex}");
	        string meshMaterialIndex = modification.meshMaterialIndex?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshMaterialIndex)) sb.AppendLine($"{t}meshMaterialIndex: {meshMaterialIndex}");
	        string meshSpawnMode = modification.meshSpawnMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshSpawnMode)) sb.AppendLine($"{t}meshSpawnMode: {meshSpawnMode}");
	        string meshSpawnSpread = modification.meshSpawnSpread?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshSpawnSpread)) sb.AppendLine($"{t}meshSpawnSpread: {meshSpawnSpread}");
	        string meshSpawnSpeed = modification.meshSpawnSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshSpawnSpeed)) sb.AppendLine($"{t}meshSpawnSpeed: {meshSpawnSpeed}");
	        string meshSpawnSpeedMultiplier = modification.meshSpawnSpeedMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshSpawnSpeedMultiplier)) sb.AppendLine($"{t}meshSpawnSpeedMultiplier: {meshSpawnSpeedMultiplier}");
	        // The direction-shaping amounts come before the transform values, so position,
	        // rotation and scale appear mid-block rather than at the top.
	        string alignToDirection = modification.alignToDirection?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(alignToDirection)) sb.AppendLine($"{t}alignToDirection: {alignToDirection}");
	        string randomDirectionAmount = modification.randomDirectionAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(randomDirectionAmount)) sb.AppendLine($"{t}randomDirectionAmount: {randomDirectionAmount}");
	        string sphericalDirectionAmount = modification.sphericalDirectionAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sphericalDirectionAmount)) sb.AppendLine($"{t}sphericalDirectionAmount: {sphericalDirectionAmount}");
	        string randomPositionAmount = modification.randomPositionAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(randomPositionAmount)) sb.AppendLine($"{t}randomPositionAmount: {randomPositionAmount}");
	        // position, rotation and scale are single lines each. Any component formatting comes
	        // from the fields' own ToString.
	        string position = modification.position?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(position)) sb.AppendLine($"{t}position: {position}");
	        string rotation = modification.rotation?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rotation)) sb.AppendLine($"{t}rotation: {rotation}");
	        string scale = modification.scale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(scale)) sb.AppendLine($"{t}scale: {scale}");
	        string boxThickness = modification.boxThickness?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(boxThickness)) sb.AppendLine($"{t}boxThickness: {boxThickness}");
	        string normalOffset = modification.normalOffset?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(normalOffset)) sb.AppendLine($"{t}normalOffset: {normalOffset}");
	        // The radius settings are grouped: radius and radiusThickness, then mode, spread,
	        // speed and speed multiplier. The arc settings below follow the same mode, spread,
	        // speed, multiplier order.
	        string radius = modification.radius?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radius)) sb.AppendLine($"{t}radius: {radius}");
	        string radiusThickness = modification.radiusThickness?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusThickness)) sb.AppendLine($"{t}radiusThickness: {radiusThickness}");
	        string radiusMode = modification.radiusMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusMode)) sb.AppendLine($"{t}radiusMode: {radiusMode}");
	        string radiusSpread = modification.radiusSpread?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusSpread)) sb.AppendLine($"{t}radiusSpread: {radiusSpread}");
	        string radiusSpeed = modification.radiusSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusSpeed)) sb.AppendLine($"{t}radiusSpeed: {radiusSpeed}");
	        string radiusSpeedMultiplier = modification.radiusSpeedMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusSpeedMultiplier)) sb.AppendLine($"{t}radiusSpeedMultiplier: {radiusSpeedMultiplier}");
	        // donutRadius, angle and length sit between the radius and arc groups, so the dump
	        // keeps the arc group together at the end.
	        string donutRadius = modification.donutRadius?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(donutRadius)) sb.AppendLine($"{t}donutRadius: {donutRadius}");
	        string angle = modification.angle?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(angle)) sb.AppendLine($"{t}angle: {angle}");
	        string length = modification.length?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(length)) sb.AppendLine($"{t}length: {length}");
	        // The arc group is the last part of the shape block. Its multiplier therefore ends the
	        // trimmed result when it yields text.
	        string arc = modification.arc?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(arc)) sb.AppendLine($"{t}arc: {arc}");
	        string arcMode = modification.arcMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(arcMode)) sb.AppendLine($"{t}arcMode: {arcMode}");
	        string arcSpread = modification.arcSpread?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(arcSpread)) sb.AppendLine($"{t}arcSpread: {arcSpread}");
	        string arcSpeed = modification.arcSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(arcSpeed)) sb.AppendLine($"{t}arcSpeed: {arcSpeed}");
	        string arcSpeedMultiplier = modification.arcSpeedMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(arcSpeedMultiplier)) sb.AppendLine($"{t}arcSpeedMultiplier: {arcSpeedMultiplier}");
	        
	        // Shape can produce more lines than any other module. Trimming still leaves exactly
	        // one block ending without a line break.
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Four-field module: enabled, mode, curve and curveMultiplier, in that order. With only
        /// curve set at depth 1, the result is "\tInheritVelocityModification:\n\t\tcurve:
        /// &lt;text&gt;", with no trailing newline.
        /// </summary>
        internal static string ToString(InheritVelocityModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(InheritVelocityModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string mode = modification.mode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mode)) sb.AppendLine($"{t}mode: {mode}");
	        string curve = modification.curve?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(curve)) sb.AppendLine($"{t}curve: {curve}");
	        string curveMultiplier = modification.curveMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(curveMultiplier)) sb.AppendLine($"{t}curveMultiplier: {curveMultiplier}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Same layout as inheritVelocity, except that range follows the curve pair where
        /// inheritVelocity has a mode line before it.
        /// </summary>
        internal static string ToString(LifetimeByEmitterSpeedModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(LifetimeByEmitterSpeedModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string curve = modification.curve?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(curve)) sb.AppendLine($"{t}curve: {curve}");
	        string curveMultiplier = modification.curveMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(curveMultiplier)) sb.AppendLine($"{t}curveMultiplier: {curveMultiplier}");
	        string range = modification.range?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(range)) sb.AppendLine($"{t}range: {range}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// All the velocity groups print in this order: linear axes, orbital axes, orbital offsets,
        /// radial, speed modifier and finally space. Every group is printed independently of the
        /// others.
        /// </summary>
        internal static string ToString(VelocityOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(VelocityOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        // All three axes print before any multiplier: x, y, z, then xMultiplier, yMultiplier,
	        // zMultiplier. The size and rotation overloads instead follow each axis directly with
	        // its multiplier.
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        // The orbital values use the same grouping, orbitalX/Y/Z followed by their three
	        // multipliers, and the orbital offsets repeat that grouping.
	        string orbitalX = modification.orbitalX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalX)) sb.AppendLine($"{t}orbitalX: {orbitalX}");
	        string orbitalY = modification.orbitalY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalY)) sb.AppendLine($"{t}orbitalY: {orbitalY}");
	        string orbitalZ = modification.orbitalZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalZ)) sb.AppendLine($"{t}orbitalZ: {orbitalZ}");
	        string orbitalXMultiplier = modification.orbitalXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalXMultiplier)) sb.AppendLine($"{t}orbitalXMultiplier: {orbitalXMultiplier}");
	        string orbitalYMultiplier = modification.orbitalYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalYMultiplier)) sb.AppendLine($"{t}orbitalYMultiplier: {orbitalYMultiplier}");
	        string orbitalZMultiplier = modification.orbitalZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalZMultiplier)) sb.AppendLine($"{t}orbitalZMultiplier: {orbitalZMultiplier}");
	        string orbitalOffsetX = modification.orbitalOffsetX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetX)) sb.AppendLine($"{t}orbitalOffsetX: {orbitalOffsetX}");
	        string orbitalOffsetY = modification.orbitalOffsetY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetY)) sb.AppendLine($"{t}orbitalOffsetY: {orbitalOffsetY}");
	        string orbitalOffsetZ = modification.orbitalOffsetZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetZ)) sb.AppendLine($"{t}orbitalOffsetZ: {orbitalOffsetZ}");
	        string orbitalOffsetXMultiplier = modification.orbitalOffsetXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetXMultiplier)) sb.AppendLine($"{t}orbitalOffsetXMultiplier: {orbitalOffsetXMultiplier}");
	        string orbitalOffsetYMultiplier = modification.orbitalOffsetYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetYMultiplier)) sb.AppendLine($"{t}orbitalOffsetYMultiplier: {orbitalOffsetYMultiplier}");
	        string orbitalOffsetZMultiplier = modification.orbitalOffsetZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(orbitalOffsetZMultiplier)) sb.AppendLine($"{t}orbitalOffsetZMultiplier: {orbitalOffsetZMultiplier}");
	        // radial and speedModifier are single values, each followed by its multiplier, between
	        // the offset group and space.
	        string radial = modification.radial?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radial)) sb.AppendLine($"{t}radial: {radial}");
	        string radialMultiplier = modification.radialMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radialMultiplier)) sb.AppendLine($"{t}radialMultiplier: {radialMultiplier}");
	        string speedModifier = modification.speedModifier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(speedModifier)) sb.AppendLine($"{t}speedModifier: {speedModifier}");
	        string speedModifierMultiplier = modification.speedModifierMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(speedModifierMultiplier)) sb.AppendLine($"{t}speedModifierMultiplier: {speedModifierMultiplier}");
	        // space is printed last here, whereas limitVelocityOverLifetime prints its space in
	        // the middle of its list.
	        string space = modification.space?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(space)) sb.AppendLine($"{t}space: {space}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Each per-axis limit is followed by its multiplier, then come the single overall limit
        /// and its multiplier, then dampen, separateAxes, space and the drag settings.
        /// </summary>
        internal static string ToString(LimitVelocityOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(LimitVelocityOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        // limitX through limitZMultiplier alternate axis and multiplier, unlike
	        // velocityOverLifetime, which groups all axes first.
	        string limitX = modification.limitX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitX)) sb.AppendLine($"{t}limitX: {limitX}");
	        string limitXMultiplier = modification.limitXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitXMultiplier)) sb.AppendLine($"{t}limitXMultiplier: {limitXMultiplier}");
	        string limitY = modification.limitY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitY)) sb.AppendLine($"{t}limitY: {limitY}");
	        string limitYMultiplier = modification.limitYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitYMultiplier)) sb.AppendLine($"{t}limitYMultiplier: {limitYMultiplier}");
	        string limitZ = modification.limitZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitZ)) sb.AppendLine($"{t}limitZ: {limitZ}");
	        string limitZMultiplier = modification.limitZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitZMultiplier)) sb.AppendLine($"{t}limitZMultiplier: {limitZMultiplier}");
	        string limit = modification.limit?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limit)) sb.AppendLine($"{t}limit: {limit}");
	        string limitMultiplier = modification.limitMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(limitMultiplier)) sb.AppendLine($"{t}limitMultiplier: {limitMultiplier}");
	        string dampen = modification.dampen?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(dampen)) sb.AppendLine($"{t}dampen: {dampen}");
	        // Both the per-axis limits above and the single limit print regardless of
	        // separateAxes; this method does not filter by it.
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        string space = modification.space?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(space)) sb.AppendLine($"{t}space: {space}");
	        // The drag pair and the two flags that scale drag finish the block, so drag settings
	        // always appear after space when both are set.
	        string drag = modification.drag?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(drag)) sb.AppendLine($"{t}drag: {drag}");
	        string dragMultiplier = modification.dragMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(dragMultiplier)) sb.AppendLine($"{t}dragMultiplier: {dragMultiplier}");
	        string multiplyDragByParticleSize = modification.multiplyDragByParticleSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplyDragByParticleSize)) sb.AppendLine($"{t}multiplyDragByParticleSize: {multiplyDragByParticleSize}");
	        string multiplyDragByParticleVelocity = modification.multiplyDragByParticleVelocity?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplyDragByParticleVelocity)) sb.AppendLine($"{t}multiplyDragByParticleVelocity: {multiplyDragByParticleVelocity}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Prints x, y, z, then the three multipliers, then space and randomized. This is the same
        /// grouping as the linear part of velocityOverLifetime.
        /// </summary>
        internal static string ToString(ForceOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(ForceOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        string space = modification.space?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(space)) sb.AppendLine($"{t}space: {space}");
	        // randomized is the final line when it yields text. It is printed independently of the
	        // axis values above.
	        string randomized = modification.randomized?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(randomized)) sb.AppendLine($"{t}randomized: {randomized}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// The smallest module that has an enabled field: only enabled and color. A present module
        /// where neither field yields text still returns its header line.
        /// </summary>
        internal static string ToString(ColorOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(ColorOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string color = modification.color?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(color)) sb.AppendLine($"{t}color: {color}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Same as colorOverLifetime with a range line after color.
        /// </summary>
        internal static string ToString(ColorBySpeedModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(ColorBySpeedModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string color = modification.color?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(color)) sb.AppendLine($"{t}color: {color}");
	        string range = modification.range?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(range)) sb.AppendLine($"{t}range: {range}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Prints size and sizeMultiplier first, then each axis followed by its multiplier, then
        /// separateAxes. Both the overall and per-axis values print whatever separateAxes holds.
        /// </summary>
        internal static string ToString(SizeOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(SizeOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string size = modification.size?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(size)) sb.AppendLine($"{t}size: {size}");
	        string sizeMultiplier = modification.sizeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeMultiplier)) sb.AppendLine($"{t}sizeMultiplier: {sizeMultiplier}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Same field sequence as sizeOverLifetime plus a trailing range line, so the two blocks
        /// differ only in their header and that last line.
        /// </summary>
        internal static string ToString(SizeBySpeedModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(SizeBySpeedModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string size = modification.size?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(size)) sb.AppendLine($"{t}size: {size}");
	        string sizeMultiplier = modification.sizeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeMultiplier)) sb.AppendLine($"{t}sizeMultiplier: {sizeMultiplier}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        string range = modification.range?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(range)) sb.AppendLine($"{t}range: {range}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Has no overall value, only x/y/z, each followed by its multiplier, and separateAxes. In
        /// the dump this block looks like the size blocks without their first two lines.
        /// </summary>
        internal static string ToString(RotationOverLifetimeModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(RotationOverLifetimeModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Uses the rotationOverLifetime layout with range appended at the end.
        /// </summary>
        internal static string ToString(RotationBySpeedModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(RotationBySpeedModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string xMultiplier = modification.xMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(xMultiplier)) sb.AppendLine($"{t}xMultiplier: {xMultiplier}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string yMultiplier = modification.yMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(yMultiplier)) sb.AppendLine($"{t}yMultiplier: {yMultiplier}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string zMultiplier = modification.zMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(zMultiplier)) sb.AppendLine($"{t}zMultiplier: {zMultiplier}");
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        string range = modification.range?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(range)) sb.AppendLine($"{t}range: {range}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Prints multiplier and then multiplierCurve, followed by influenceFilter and
        /// influenceMask. Each value is whatever text its field produces, with no interpretation of
        /// the mask here.
        /// </summary>
        internal static string ToString(ExternalForcesModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(ExternalForcesModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string multiplier = modification.multiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplier)) sb.AppendLine($"{t}multiplier: {multiplier}");
	        string multiplierCurve = modification.multiplierCurve?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplierCurve)) sb.AppendLine($"{t}multiplierCurve: {multiplierCurve}");
	        string influenceFilter = modification.influenceFilter?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(influenceFilter)) sb.AppendLine($"{t}influenceFilter: {influenceFilter}");
	        string influenceMask = modification.influenceMask?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(influenceMask)) sb.AppendLine($"{t}influenceMask: {influenceMask}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Order: enabled, separateAxes, the overall strength pair, the per-axis strength pairs,
        /// then frequency, damping, the octave settings, quality and scroll speed. After that come
        /// the remap group, in the same overall-then-per-axis shape, and finally the position,
        /// rotation and size amounts.
        /// </summary>
        internal static string ToString(NoiseModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(NoiseModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string separateAxes = modification.separateAxes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(separateAxes)) sb.AppendLine($"{t}separateAxes: {separateAxes}");
	        string strength = modification.strength?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strength)) sb.AppendLine($"{t}strength: {strength}");
	        string strengthMultiplier = modification.strengthMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthMultiplier)) sb.AppendLine($"{t}strengthMultiplier: {strengthMultiplier}");
	        // The per-axis strengths print alongside the overall strength, so a dump can show both
	        // even though separateAxes appears only once above them.
	        string strengthX = modification.strengthX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthX)) sb.AppendLine($"{t}strengthX: {strengthX}");
	        string strengthXMultiplier = modification.strengthXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthXMultiplier)) sb.AppendLine($"{t}strengthXMultiplier: {strengthXMultiplier}");
	        string strengthY = modification.strengthY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthY)) sb.AppendLine($"{t}strengthY: {strengthY}");
	        string strengthYMultiplier = modification.strengthYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthYMultiplier)) sb.AppendLine($"{t}strengthYMultiplier: {strengthYMultiplier}");
	        string strengthZ = modification.strengthZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthZ)) sb.AppendLine($"{t}strengthZ: {strengthZ}");
	        string strengthZMultiplier = modification.strengthZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(strengthZMultiplier)) sb.AppendLine($"{t}strengthZMultiplier: {strengthZMultiplier}");
	        string frequency = modification.frequency?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(frequency)) sb.AppendLine($"{t}frequency: {frequency}");
	        string damping = modification.damping?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(damping)) sb.AppendLine($"{t}damping: {damping}");
	        // octaveCount, octaveMultiplier and octaveScale print as three independent lines. No
	        // check ties the multiplier or scale to the count.
	        string octaveCount = modification.octaveCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(octaveCount)) sb.AppendLine($"{t}octaveCount: {octaveCount}");
	        string octaveMultiplier = modification.octaveMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(octaveMultiplier)) sb.AppendLine($"{t}octaveMultiplier: {octaveMultiplier}");
	        string octaveScale = modification.octaveScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(octaveScale)) sb.AppendLine($"{t}octaveScale: {octaveScale}");
	        string quality = modification.quality?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(quality)) sb.AppendLine($"{t}quality: {quality}");
	        string scrollSpeed = modification.scrollSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(scrollSpeed)) sb.AppendLine($"{t}scrollSpeed: {scrollSpeed}");
	        string scrollSpeedMultiplier = modification.scrollSpeedMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(scrollSpeedMultiplier)) sb.AppendLine($"{t}scrollSpeedMultiplier: {scrollSpeedMultiplier}");
	        // remapEnabled prints before the remap values, but the remap lines appear whenever
	        // they yield text, independent of remapEnabled.
	        string remapEnabled = modification.remapEnabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapEnabled)) sb.AppendLine($"{t}remapEnabled: {remapEnabled}");
	        string remap = modification.remap?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remap)) sb.AppendLine($"{t}remap: {remap}");
	        string remapMultiplier = modification.remapMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapMultiplier)) sb.AppendLine($"{t}remapMultiplier: {remapMultiplier}");
	        string remapX = modification.remapX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapX)) sb.AppendLine($"{t}remapX: {remapX}");
	        string remapXMultiplier = modification.remapXMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapXMultiplier)) sb.AppendLine($"{t}remapXMultiplier: {remapXMultiplier}");
	        string remapY = modification.remapY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapY)) sb.AppendLine($"{t}remapY: {remapY}");
	        string remapYMultiplier = modification.remapYMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapYMultiplier)) sb.AppendLine($"{t}remapYMultiplier: {remapYMultiplier}");
	        string remapZ = modification.remapZ?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapZ)) sb.AppendLine($"{t}remapZ: {remapZ}");
	        string remapZMultiplier = modification.remapZMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(remapZMultiplier)) sb.AppendLine($"{t}remapZMultiplier: {remapZMultiplier}");
	        // The three amount fields close the noise block, after the whole remap group.
	        string positionAmount = modification.positionAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(positionAmount)) sb.AppendLine($"{t}positionAmount: {positionAmount}");
	        string rotationAmount = modification.rotationAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rotationAmount)) sb.AppendLine($"{t}rotationAmount: {rotationAmount}");
	        string sizeAmount = modification.sizeAmount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeAmount)) sb.AppendLine($"{t}sizeAmount: {sizeAmount}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Element overload used by the collision list. It has no enabled line, only
        /// deleteThisTransform and transformRefPath, and unlike the other reference paths its label
        /// keeps the RefPath suffix.
        /// </summary>
        internal static string ToString(PlaneModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(PlaneModification)+":");
	        
	        // deleteThisTransform prints before the path, so the dump shows it above the entry's
	        // reference when both are set.
	        string deleteThisTransform = modification.deleteThisTransform?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(deleteThisTransform)) sb.AppendLine($"{t}deleteThisTransform: {deleteThisTransform}");
	        string transformRefPath = modification.transformRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(transformRefPath)) sb.AppendLine($"{t}transformRefPath: {transformRefPath}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Same layout as the plane overload, reached from the trigger module's
        /// colliderModifications list. The two differ only in header text.
        /// </summary>
        internal static string ToString(ColliderModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(ColliderModification)+":");
	        
	        string deleteThisTransform = modification.deleteThisTransform?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(deleteThisTransform)) sb.AppendLine($"{t}deleteThisTransform: {deleteThisTransform}");
	        string transformRefPath = modification.transformRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(transformRefPath)) sb.AppendLine($"{t}transformRefPath: {transformRefPath}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Mixes a list into the middle of the scalar fields: enabled and type, then the plane
        /// list, then the remaining settings.
        /// </summary>
        internal static string ToString(CollisionModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(CollisionModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string type = modification.type?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(type)) sb.AppendLine($"{t}type: {type}");
	        // This count line is unconditional, unlike the scalar fields. A null list prints
	        // "planeModifications (0):", and a list of three prints "(3):" followed by three
	        // blocks. The count includes any null elements.
	        sb.AppendLine($"{t}planeModifications ({modification.planeModifications?.Count ?? 0}):");
		    
	        // The guard is needed because foreach over a null list throws. The count line above
	        // already handled null through ?? 0.
	        if (modification.planeModifications != null)
	        {
		        foreach (PlaneModification planeModification in modification.planeModifications)
		        {
			        // Elements go to depth+2, one level under the count line at depth+1. With the
			        // module at depth 1, the count line has two tabs, each PlaneModification
			        // header three and its fields four. A null element is not skipped: it reaches
			        // the plane overload, whose first member access throws NullReferenceException,
			        // so elements must be non-null.
			        sb.AppendLine(ToString(planeModification, printNotEnabled, depth+2));
		        }
	        }
	        
	        // The scalar fields after the list print below all plane blocks. In the dump, mode and
	        // the later settings therefore follow the nested entries at the shallower depth+1
	        // indent.
	        string mode = modification.mode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mode)) sb.AppendLine($"{t}mode: {mode}");
	        string dampen = modification.dampen?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(dampen)) sb.AppendLine($"{t}dampen: {dampen}");
	        string dampenMultiplier = modification.dampenMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(dampenMultiplier)) sb.AppendLine($"{t}dampenMultiplier: {dampenMultiplier}");
	        string bounce = modification.bounce?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(bounce)) sb.AppendLine($"{t}bounce: {bounce}");
	        string bounceMultiplier = modification.bounceMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(bounceMultiplier)) sb.AppendLine($"{t}bounceMultiplier: {bounceMultiplier}");
	        string lifetimeLoss = modification.lifetimeLoss?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(lifetimeLoss)) sb.AppendLine($"{t}lifetimeLoss: {lifetimeLoss}");
	        string lifetimeLossMultiplier = modification.lifetimeLossMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(lifetimeLossMultiplier)) sb.AppendLine($"{t}lifetimeLossMultiplier: {lifetimeLossMultiplier}");
	        string minKillSpeed = modification.minKillSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(minKillSpeed)) sb.AppendLine($"{t}minKillSpeed: {minKillSpeed}");
	        string maxKillSpeed = modification.maxKillSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxKillSpeed)) sb.AppendLine($"{t}maxKillSpeed: {maxKillSpeed}");
	        // collidesWith, like the other mask and quality settings, is printed as its own
	        // ToString text, with no decoding into layers here.
	        string collidesWith = modification.collidesWith?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(collidesWith)) sb.AppendLine($"{t}collidesWith: {collidesWith}");
	        string enableDynamicColliders = modification.enableDynamicColliders?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enableDynamicColliders)) sb.AppendLine($"{t}enableDynamicColliders: {enableDynamicColliders}");
	        string maxCollisionShapes = modification.maxCollisionShapes?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxCollisionShapes)) sb.AppendLine($"{t}maxCollisionShapes: {maxCollisionShapes}");
	        string quality = modification.quality?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(quality)) sb.AppendLine($"{t}quality: {quality}");
	        string voxelSize = modification.voxelSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(voxelSize)) sb.AppendLine($"{t}voxelSize: {voxelSize}");
	        string radiusScale = modification.radiusScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusScale)) sb.AppendLine($"{t}radiusScale: {radiusScale}");
	        // The message flag and the collider-force group end the block in statement order. A
	        // new collision field must be placed here deliberately, or it lands after or before
	        // the plane list by accident.
	        string sendCollisionMessages = modification.sendCollisionMessages?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sendCollisionMessages)) sb.AppendLine($"{t}sendCollisionMessages: {sendCollisionMessages}");
	        string colliderForce = modification.colliderForce?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(colliderForce)) sb.AppendLine($"{t}colliderForce: {colliderForce}");
	        string multiplyColliderForceByCollisionAngle = modification.multiplyColliderForceByCollisionAngle?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplyColliderForceByCollisionAngle)) sb.AppendLine($"{t}multiplyColliderForceByCollisionAngle: {multiplyColliderForceByCollisionAngle}");
	        string multiplyColliderForceByParticleSpeed = modification.multiplyColliderForceByParticleSpeed?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplyColliderForceByParticleSpeed)) sb.AppendLine($"{t}multiplyColliderForceByParticleSpeed: {multiplyColliderForceByParticleSpeed}");
	        string multiplyColliderForceByParticleSize = modification.multiplyColliderForceByParticleSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(multiplyColliderForceByParticleSize)) sb.AppendLine($"{t}multiplyColliderForceByParticleSize: {multiplyColliderForceByParticleSize}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Scalar fields come first and the collider list last, so unlike collision nothing follows
        /// the nested entries.
        /// </summary>
        internal static string ToString(TriggerModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(TriggerModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string inside = modification.inside?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(inside)) sb.AppendLine($"{t}inside: {inside}");
	        string outside = modification.outside?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(outside)) sb.AppendLine($"{t}outside: {outside}");
	        string enter = modification.enter?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enter)) sb.AppendLine($"{t}enter: {enter}");
	        string exit = modification.exit?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(exit)) sb.AppendLine($"{t}exit: {exit}");
	        string colliderQueryMode = modification.colliderQueryMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(colliderQueryMode)) sb.AppendLine($"{t}colliderQueryMode: {colliderQueryMode}");
	        string radiusScale = modification.radiusScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(radiusScale)) sb.AppendLine($"{t}radiusScale: {radiusScale}");
	        // Same unconditional count line as collision. A null list prints (0), and the count
	        // covers every element, including null ones.
	        sb.AppendLine($"{t}colliderModifications ({modification.colliderModifications?.Count ?? 0}):");
		    
	        if (modification.colliderModifications != null)
	        {
		        foreach (ColliderModification colliderModification in modification.colliderModifications)
		        {
			        // Each collider entry renders at depth+2. Elements must be non-null, since a
			        // null one throws in the collider overload's first member access.
			        sb.AppendLine(ToString(colliderModification, printNotEnabled, depth+2));
		        }
	        }
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Only enabled and the list. A present module with a null list prints its header, an
        /// optional enabled line and "subEmitters (0):".
        /// </summary>
        internal static string ToString(SubEmittersModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(SubEmittersModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        sb.AppendLine($"{t}subEmitters ({modification.subEmitters?.Count ?? 0}):");
		    
	        if (modification.subEmitters != null)
	        {
		        foreach (SubEmitterModification subEmitters in modification.subEmitters)
		        {
			        // Each SubEmitterModification renders at depth+2 under the count line. A null
			        // element throws for the same reason as in collision.
			        sb.AppendLine(ToString(subEmitters, printNotEnabled, depth+2));
		        }
	        }
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// subEmitterParticleSystemRefPath prints under the label subEmitter, followed by type,
        /// properties and emitProbability. There is no enabled line.
        /// </summary>
        internal static string ToString(SubEmitterModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(SubEmitterModification)+":");
	        
	        string subEmitter = modification.subEmitterParticleSystemRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(subEmitter)) sb.AppendLine($"{t}subEmitter: {subEmitter}");
	        string type = modification.type?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(type)) sb.AppendLine($"{t}type: {type}");
	        string properties = modification.properties?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(properties)) sb.AppendLine($"{t}properties: {properties}");
	        string emitProbability = modification.emitProbability?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(emitProbability)) sb.AppendLine($"{t}emitProbability: {emitProbability}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Scalar animation settings come first, then the sprites list with the usual unconditional
        /// count line.
        /// </summary>
        internal static string ToString(TextureSheetAnimationModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(TextureSheetAnimationModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string mode = modification.mode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mode)) sb.AppendLine($"{t}mode: {mode}");
	        string timeMode = modification.timeMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(timeMode)) sb.AppendLine($"{t}timeMode: {timeMode}");
	        // fps, the tile counts and the frame fields all print as set, whatever value mode or
	        // timeMode shows above them.
	        string fps = modification.fps?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(fps)) sb.AppendLine($"{t}fps: {fps}");
	        string numTilesX = modification.numTilesX?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(numTilesX)) sb.AppendLine($"{t}numTilesX: {numTilesX}");
	        string numTilesY = modification.numTilesY?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(numTilesY)) sb.AppendLine($"{t}numTilesY: {numTilesY}");
	        string animation = modification.animation?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(animation)) sb.AppendLine($"{t}animation: {animation}");
	        string rowMode = modification.rowMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rowMode)) sb.AppendLine($"{t}rowMode: {rowMode}");
	        string frameOverTime = modification.frameOverTime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(frameOverTime)) sb.AppendLine($"{t}frameOverTime: {frameOverTime}");
	        string frameOverTimeMultiplier = modification.frameOverTimeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(frameOverTimeMultiplier)) sb.AppendLine($"{t}frameOverTimeMultiplier: {frameOverTimeMultiplier}");
	        string startFrame = modification.startFrame?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startFrame)) sb.AppendLine($"{t}startFrame: {startFrame}");
	        string startFrameMultiplier = modification.startFrameMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(startFrameMultiplier)) sb.AppendLine($"{t}startFrameMultiplier: {startFrameMultiplier}");
	        string cycleCount = modification.cycleCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(cycleCount)) sb.AppendLine($"{t}cycleCount: {cycleCount}");
	        string rowIndex = modification.rowIndex?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rowIndex)) sb.AppendLine($"{t}rowIndex: {rowIndex}");
	        string uvChannelMask = modification.uvChannelMask?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(uvChannelMask)) sb.AppendLine($"{t}uvChannelMask: {uvChannelMask}");
	        string speedRange = modification.speedRange?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(speedRange)) sb.AppendLine($"{t}speedRange: {speedRange}");
	        // A null sprites list prints "sprites (0):" and adds no blocks, so the block always
	        // ends with this count line or with the last sprite entry.
	        sb.AppendLine($"{t}sprites ({modification.sprites?.Count ?? 0}):");
		    
	        if (modification.sprites != null)
	        {
		        foreach (SpriteModification spriteModification in modification.sprites)
		        {
			        // Sprite entries render at depth+2. Each one is just a header plus an optional
			        // sprite line, and a null element throws in the sprite overload.
			        sb.AppendLine(ToString(spriteModification, printNotEnabled, depth+2));
		        }
	        }
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// spriteId prints as sprite. An entry whose id yields no text renders as the header alone,
        /// so the list still shows one header per element.
        /// </summary>
        internal static string ToString(SpriteModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(SpriteModification)+":");
	        
	        string sprite = modification.spriteId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sprite)) sb.AppendLine($"{t}sprite: {sprite}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// lightRefPath prints as light, between useRandomDistribution and useParticleColor.
        /// </summary>
        internal static string ToString(LightsModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(LightsModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string ratio = modification.ratio?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(ratio)) sb.AppendLine($"{t}ratio: {ratio}");
	        string useRandomDistribution = modification.useRandomDistribution?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useRandomDistribution)) sb.AppendLine($"{t}useRandomDistribution: {useRandomDistribution}");
	        string light = modification.lightRefPath?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(light)) sb.AppendLine($"{t}light: {light}");
	        string useParticleColor = modification.useParticleColor?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(useParticleColor)) sb.AppendLine($"{t}useParticleColor: {useParticleColor}");
	        string sizeAffectsRange = modification.sizeAffectsRange?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeAffectsRange)) sb.AppendLine($"{t}sizeAffectsRange: {sizeAffectsRange}");
	        string alphaAffectsIntensity = modification.alphaAffectsIntensity?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(alphaAffectsIntensity)) sb.AppendLine($"{t}alphaAffectsIntensity: {alphaAffectsIntensity}");
	        // range and intensity are each followed by their multiplier. maxLights is last and
	        // prints independently of ratio.
	        string range = modification.range?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(range)) sb.AppendLine($"{t}range: {range}");
	        string rangeMultiplier = modification.rangeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rangeMultiplier)) sb.AppendLine($"{t}rangeMultiplier: {rangeMultiplier}");
	        string intensity = modification.intensity?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(intensity)) sb.AppendLine($"{t}intensity: {intensity}");
	        string intensityMultiplier = modification.intensityMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(intensityMultiplier)) sb.AppendLine($"{t}intensityMultiplier: {intensityMultiplier}");
	        string maxLights = modification.maxLights?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxLights)) sb.AppendLine($"{t}maxLights: {maxLights}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// A long flat module with no lists. Every field is a single guarded line at depth+1, in
        /// statement order.
        /// </summary>
        internal static string ToString(TrailsModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(TrailsModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string mode = modification.mode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mode)) sb.AppendLine($"{t}mode: {mode}");
	        string ratio = modification.ratio?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(ratio)) sb.AppendLine($"{t}ratio: {ratio}");
	        string lifetime = modification.lifetime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(lifetime)) sb.AppendLine($"{t}lifetime: {lifetime}");
	        string lifetimeMultiplier = modification.lifetimeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(lifetimeMultiplier)) sb.AppendLine($"{t}lifetimeMultiplier: {lifetimeMultiplier}");
	        string minVertexDistance = modification.minVertexDistance?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(minVertexDistance)) sb.AppendLine($"{t}minVertexDistance: {minVertexDistance}");
	        string textureMode = modification.textureMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureMode)) sb.AppendLine($"{t}textureMode: {textureMode}");
	        string textureScale = modification.textureScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(textureScale)) sb.AppendLine($"{t}textureScale: {textureScale}");
	        string worldSpace = modification.worldSpace?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(worldSpace)) sb.AppendLine($"{t}worldSpace: {worldSpace}");
	        string dieWithParticles = modification.dieWithParticles?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(dieWithParticles)) sb.AppendLine($"{t}dieWithParticles: {dieWithParticles}");
	        string sizeAffectsWidth = modification.sizeAffectsWidth?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeAffectsWidth)) sb.AppendLine($"{t}sizeAffectsWidth: {sizeAffectsWidth}");
	        string sizeAffectsLifetime = modification.sizeAffectsLifetime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sizeAffectsLifetime)) sb.AppendLine($"{t}sizeAffectsLifetime: {sizeAffectsLifetime}");
	        string inheritParticleColor = modification.inheritParticleColor?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(inheritParticleColor)) sb.AppendLine($"{t}inheritParticleColor: {inheritParticleColor}");
	        // colorOverLifetime here is a field of the trails module rendered by its own
	        // ToString(printNotEnabled), not a call to the ColorOverLifetimeModification overload.
	        // Likewise, widthOverTrail and colorOverTrail are single lines.
	        string colorOverLifetime = modification.colorOverLifetime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(colorOverLifetime)) sb.AppendLine($"{t}colorOverLifetime: {colorOverLifetime}");
	        string widthOverTrail = modification.widthOverTrail?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(widthOverTrail)) sb.AppendLine($"{t}widthOverTrail: {widthOverTrail}");
	        string widthOverTrailMultiplier = modification.widthOverTrailMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(widthOverTrailMultiplier)) sb.AppendLine($"{t}widthOverTrailMultiplier: {widthOverTrailMultiplier}");
	        string colorOverTrail = modification.colorOverTrail?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(colorOverTrail)) sb.AppendLine($"{t}colorOverTrail: {colorOverTrail}");
	        string generateLightingData = modification.generateLightingData?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(generateLightingData)) sb.AppendLine($"{t}generateLightingData: {generateLightingData}");
	        // ribbonCount, shadowBias and the two ribbon flags close the trails block and print
	        // regardless of mode.
	        string ribbonCount = modification.ribbonCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(ribbonCount)) sb.AppendLine($"{t}ribbonCount: {ribbonCount}");
	        string shadowBias = modification.shadowBias?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(shadowBias)) sb.AppendLine($"{t}shadowBias: {shadowBias}");
	        string splitSubEmitterRibbons = modification.splitSubEmitterRibbons?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(splitSubEmitterRibbons)) sb.AppendLine($"{t}splitSubEmitterRibbons: {splitSubEmitterRibbons}");
	        string attachRibbonsToTransform = modification.attachRibbonsToTransform?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(attachRibbonsToTransform)) sb.AppendLine($"{t}attachRibbonsToTransform: {attachRibbonsToTransform}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Has two fixed slots rather than a list. custom1 and custom2 each get an unconditional
        /// label line at depth+1 and, when non-null, a stream block at depth+2. For example, with
        /// only custom2 set the result is the header, "custom1:" with nothing under it, "custom2:",
        /// then the CustomDataStreamModification block.
        /// </summary>
        internal static string ToString(CustomDataModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(CustomDataModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        sb.AppendLine($"{t}custom1:");
	        // Unlike list elements, each slot is null-checked, so a null stream leaves only its
	        // label line.
	        if (modification.custom1 != null) sb.AppendLine(ToString(modification.custom1, printNotEnabled, depth+2));
	        sb.AppendLine($"{t}custom2:");
	        if (modification.custom2 != null) sb.AppendLine(ToString(modification.custom2, printNotEnabled, depth+2));
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Prints mode and vectorComponentCount, then x, y, z, w and color. Each of these prints
        /// independently of mode and of the component count.
        /// </summary>
        internal static string ToString(CustomDataStreamModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(CustomDataStreamModification)+":");
	        
	        string mode = modification.mode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mode)) sb.AppendLine($"{t}mode: {mode}");
	        string vectorComponentCount = modification.vectorComponentCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(vectorComponentCount)) sb.AppendLine($"{t}vectorComponentCount: {vectorComponentCount}");
	        string x = modification.x?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(x)) sb.AppendLine($"{t}x: {x}");
	        string y = modification.y?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(y)) sb.AppendLine($"{t}y: {y}");
	        string z = modification.z?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(z)) sb.AppendLine($"{t}z: {z}");
	        string w = modification.w?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(w)) sb.AppendLine($"{t}w: {w}");
	        string color = modification.color?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(color)) sb.AppendLine($"{t}color: {color}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// The rate pairs and burstCount come before the bursts list. burstCount is a field of its
        /// own and separate from the number in the bursts line, which is the list's Count, so the
        /// two numbers can differ.
        /// </summary>
        internal static string ToString(EmissionModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(EmissionModification)+":");
	        
	        string enabled = modification.enabled?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enabled)) sb.AppendLine($"{t}enabled: {enabled}");
	        string rateOverTime = modification.rateOverTime?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rateOverTime)) sb.AppendLine($"{t}rateOverTime: {rateOverTime}");
	        string rateOverTimeMultiplier = modification.rateOverTimeMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rateOverTimeMultiplier)) sb.AppendLine($"{t}rateOverTimeMultiplier: {rateOverTimeMultiplier}");
	        string rateOverDistance = modification.rateOverDistance?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rateOverDistance)) sb.AppendLine($"{t}rateOverDistance: {rateOverDistance}");
	        string rateOverDistanceMultiplier = modification.rateOverDistanceMultiplier?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rateOverDistanceMultiplier)) sb.AppendLine($"{t}rateOverDistanceMultiplier: {rateOverDistanceMultiplier}");
	        string burstCount = modification.burstCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(burstCount)) sb.AppendLine($"{t}burstCount: {burstCount}");
	        // A null bursts list prints "bursts (0):", so this line is present in every emission
	        // block.
	        sb.AppendLine($"{t}bursts ({modification.bursts?.Count ?? 0}):");
		    
	        if (modification.bursts != null)
	        {
		        foreach (EmissionBurstModification emissionBurstModification in modification.bursts)
		        {
			        // Burst entries go to depth+2. With emission at depth 1 under the root, each
			        // burst header gets three tabs and its fields four. A null element throws in
			        // the burst overload.
			        sb.AppendLine(ToString(emissionBurstModification, printNotEnabled, depth+2));
		        }
	        }
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// count, minCount and maxCount all print when set. This method does not choose between a
        /// fixed count and a min/max pair.
        /// </summary>
        internal static string ToString(EmissionBurstModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(EmissionBurstModification)+":");
	        
	        string time = modification.time?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(time)) sb.AppendLine($"{t}time: {time}");
	        string count = modification.count?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(count)) sb.AppendLine($"{t}count: {count}");
	        string minCount = modification.minCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(minCount)) sb.AppendLine($"{t}minCount: {minCount}");
	        string maxCount = modification.maxCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxCount)) sb.AppendLine($"{t}maxCount: {maxCount}");
	        string cycleCount = modification.cycleCount?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(cycleCount)) sb.AppendLine($"{t}cycleCount: {cycleCount}");
	        // repeatInterval and probability print as set, even when cycleCount is absent.
	        string repeatInterval = modification.repeatInterval?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(repeatInterval)) sb.AppendLine($"{t}repeatInterval: {repeatInterval}");
	        string probability = modification.probability?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(probability)) sb.AppendLine($"{t}probability: {probability}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// The only list handler that tolerates null elements: null mesh entries are neither
        /// counted nor printed. There is no enabled line.
        /// </summary>
        internal static string ToString(RendererModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(RendererModification)+":");
	        
	        string renderMode = modification.renderMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(renderMode)) sb.AppendLine($"{t}renderMode: {renderMode}");
	        string alignment = modification.alignment?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(alignment)) sb.AppendLine($"{t}alignment: {alignment}");
	        string sortMode = modification.sortMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sortMode)) sb.AppendLine($"{t}sortMode: {sortMode}");
	        string sortingFudge = modification.sortingFudge?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sortingFudge)) sb.AppendLine($"{t}sortingFudge: {sortingFudge}");
	        string sortingOrder = modification.sortingOrder?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(sortingOrder)) sb.AppendLine($"{t}sortingOrder: {sortingOrder}");
	        // materialId prints as material and trailMaterialId as trailMaterial.
	        string material = modification.materialId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(material)) sb.AppendLine($"{t}material: {material}");
	        string trailMaterial = modification.trailMaterialId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(trailMaterial)) sb.AppendLine($"{t}trailMaterial: {trailMaterial}");
	        // Counts the non-null entries before anything is printed, because the count line must
	        // be written before the entries themselves.
	        int enabledModificationCount = 0;

	        // Counts only non-null entries, so the number in the header matches the blocks printed
	        // below. For example, [m0, null, m2] gives "meshModifications (2):" followed by two
	        // MeshModification blocks, and a null list gives (0).
	        if (modification.meshModifications != null)
		        for (int i = 0; i < modification.meshModifications.Count; i++)
			        if (modification.meshModifications[i] != null)
				        enabledModificationCount++;
	        
	        sb.AppendLine($"{t}meshModifications ({enabledModificationCount}):");
	        
		    if (modification.meshModifications != null)
		    {
			    foreach (MeshModification meshModification in modification.meshModifications)
			    {
				    // Skipping nulls here keeps the printed blocks in step with the count above;
				    // changing only one of the two checks would make them disagree.
				    if (meshModification != null)
				    {
					    // Each mesh entry renders at depth+2, one level under the count line.
					    sb.AppendLine(ToString(meshModification, printNotEnabled, depth + 2));
				    }
			    }
		    }
	        
	        // The remaining renderer fields follow the mesh list at depth+1, so they appear after
	        // the nested mesh blocks at a shallower indent.
	        string meshDistribution = modification.meshDistribution?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(meshDistribution)) sb.AppendLine($"{t}meshDistribution: {meshDistribution}");
	        string minParticleSize = modification.minParticleSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(minParticleSize)) sb.AppendLine($"{t}minParticleSize: {minParticleSize}");
	        string maxParticleSize = modification.maxParticleSize?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maxParticleSize)) sb.AppendLine($"{t}maxParticleSize: {maxParticleSize}");
	        string normalDirection = modification.normalDirection?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(normalDirection)) sb.AppendLine($"{t}normalDirection: {normalDirection}");
	        string pivot = modification.pivot?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(pivot)) sb.AppendLine($"{t}pivot: {pivot}");
	        string flip = modification.flip?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(flip)) sb.AppendLine($"{t}flip: {flip}");
	        string allowRoll = modification.allowRoll?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(allowRoll)) sb.AppendLine($"{t}allowRoll: {allowRoll}");
	        string freeformStretching = modification.freeformStretching?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(freeformStretching)) sb.AppendLine($"{t}freeformStretching: {freeformStretching}");
	        string rotateWithStretchDirection = modification.rotateWithStretchDirection?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(rotateWithStretchDirection)) sb.AppendLine($"{t}rotateWithStretchDirection: {rotateWithStretchDirection}");
	        string velocityScale = modification.velocityScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(velocityScale)) sb.AppendLine($"{t}velocityScale: {velocityScale}");
	        string lengthScale = modification.lengthScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(lengthScale)) sb.AppendLine($"{t}lengthScale: {lengthScale}");
	        string cameraVelocityScale = modification.cameraVelocityScale?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(cameraVelocityScale)) sb.AppendLine($"{t}cameraVelocityScale: {cameraVelocityScale}");
	        string applyActiveColorSpace = modification.applyActiveColorSpace?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(applyActiveColorSpace)) sb.AppendLine($"{t}applyActiveColorSpace: {applyActiveColorSpace}");
	        string enableGPUInstancing = modification.enableGPUInstancing?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(enableGPUInstancing)) sb.AppendLine($"{t}enableGPUInstancing: {enableGPUInstancing}");
	        // The masking and shadow settings end the renderer block, and with it the whole root
	        // dump, when they yield text.
	        string maskInteraction = modification.maskInteraction?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(maskInteraction)) sb.AppendLine($"{t}maskInteraction: {maskInteraction}");
	        string shadowCastingMode = modification.shadowCastingMode?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(shadowCastingMode)) sb.AppendLine($"{t}shadowCastingMode: {shadowCastingMode}");
	        string shadowBias = modification.shadowBias?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(shadowBias)) sb.AppendLine($"{t}shadowBias: {shadowBias}");
	        
	        return sb.ToString().TrimEnd();
        }
        
        /// <summary>
        /// Prints deleteThisMesh, then meshId as mesh, then index. A header-only entry means none
        /// of the three yielded text.
        /// </summary>
        internal static string ToString(MeshModification modification, bool printNotEnabled, int depth = 0)
        {
	        StringBuilder sb = new StringBuilder();
	        string t0 = DepthToTabs(depth);
	        string t = DepthToTabs(depth+1);
	        sb.AppendLine($"{t0}"+nameof(MeshModification)+":");
	        
	        string deleteThisMesh = modification.deleteThisMesh?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(deleteThisMesh)) sb.AppendLine($"{t}deleteThisMesh: {deleteThisMesh}");
	        string mesh = modification.meshId?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(mesh)) sb.AppendLine($"{t}mesh: {mesh}");
	        string index = modification.index?.ToString(printNotEnabled);
	        if (!string.IsNullOrEmpty(index)) sb.AppendLine($"{t}index: {index}");

	        return sb.ToString().TrimEnd();
        }

		/// <summary>
		/// One tab per level: 0 gives the empty string and 3 gives three tab characters. A negative
		/// depth makes the string constructor throw ArgumentOutOfRangeException. Every call here
		/// passes the caller's depth plus 0, 1 or 2, so only a negative depth from a caller could
		/// trigger it.
		/// </summary>
		private static string DepthToTabs(int depth)
        {
	        return new string('\t', depth);
        }
	}
}
