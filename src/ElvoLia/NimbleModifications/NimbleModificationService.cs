namespace ElvoLia.NimbleModifications
{
    /// <summary>
    /// Text forms of the modifications, for logs and action lists.
    /// </summary>
    internal static class NimbleModificationService
    {
        /// <summary>
        /// The assignment's display name followed by its counts of height maps, features,
        /// textures and targets.
        /// </summary>
        internal static string ModificationToString(this TerrainAssignment assignment)
        {
            if (assignment == null)
                return string.Empty;

            return $"{assignment.DisplayName} - {assignment.HeightMaps?.Count ?? 0} - {assignment.Features?.Count ?? 0} - " +
                   $"{assignment.Textures?.Count ?? 0} - {assignment.Targets?.Count ?? 0}";
        }
    }
}
