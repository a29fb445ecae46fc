/*
 * Data shapes that Newtonsoft.Json binds to JSON command messages: a command name plus a params
 * object, either a context operation or a render request with camera settings. The fields are
 * internal, and their JsonProperty attributes let Newtonsoft.Json bind them under the given keys.
 */
namespace App.Factories {
  internal class CommandRequest {
    [Newtonsoft.Json.JsonProperty("command")]
    internal string Command;
    [Newtonsoft.Json.JsonProperty("params")]
    internal ContextOperationParams Params;
  }

  internal class ContextOperationParams {
    [Newtonsoft.Json.JsonProperty("operation")]
    internal string Operation;
    [Newtonsoft.Json.JsonProperty("contextIds")]
    internal ContextIds ContextIds;
    [Newtonsoft.Json.JsonProperty("targetIds")]
    internal string[] TargetIds;
    [Newtonsoft.Json.JsonProperty("finalContextName")]
    internal string FinalContextName;
    /// <summary>
    /// Plain bool, so a missing key reads as false rather than unset.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("collapseContext")]
    internal bool CollapseContext;
  }

  internal class ContextIds {
    /// <summary>
    /// One base context ID plus any number of others; Others stays null when its key is absent.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("base")]
    internal string Base;
    [Newtonsoft.Json.JsonProperty("others")]
    internal string[] Others;
  }

  internal class RenderCommand {
    [Newtonsoft.Json.JsonProperty("command")]
    internal string Command;
    [Newtonsoft.Json.JsonProperty("params")]
    internal RenderParams Params;
  }

  internal class RenderParams {
    [Newtonsoft.Json.JsonProperty("targets")]
    internal System.Collections.Generic.List<string> Targets;
    /// <summary>
    /// Nullable, so an absent key stays null and is told apart from an explicit 0.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("padding")]
    internal float? Padding;
    [Newtonsoft.Json.JsonProperty("angle")]
    internal string Angle;
    [Newtonsoft.Json.JsonProperty("overlay")]
    internal string Overlay;
    [Newtonsoft.Json.JsonProperty("camera_settings")]
    internal CameraSettings CameraSettings;
  }

  internal class CameraSettings {
    /// <summary>
    /// Every setting is nullable or a reference, so keys missing from the JSON stay null.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("width")]
    internal int? Width;
    [Newtonsoft.Json.JsonProperty("height")]
    internal int? Height;
    [Newtonsoft.Json.JsonProperty("projection")]
    internal string Projection;
    [Newtonsoft.Json.JsonProperty("field_of_view")]
    internal float? FieldOfView;
    [Newtonsoft.Json.JsonProperty("transparent_background")]
    internal bool? TransparentBackground;
  }

  /// <summary>
  /// Binds only the command key; with default settings any params in the JSON are ignored.
  /// </summary>
  internal sealed class SimpleCommand {
    [Newtonsoft.Json.JsonProperty("command")]
    internal string Command;
  }
}
