namespace App.AssetPaths
{
    /// <summary>
    /// Names the component assignment that asks for a generated particle system: the component it
    /// is made on, and the property whose value is the particle request's id.
    /// </summary>
    internal static class ParticleSystemExecutor
    {
        internal const string RequiredComponentName = nameof(UnityEngine.ParticleSystem);

        internal const string RequestField = "ParticleSystemRequest";
    }
}
