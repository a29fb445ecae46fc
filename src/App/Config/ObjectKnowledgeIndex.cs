/*
 * Looks up object knowledge by its Id, using exact case-sensitive comparison. Objects enter the
 * index through Add or AddRange. The first object with a given id is kept, and later duplicates,
 * null objects and objects with a null or empty id are ignored.
 */
using System;
using System.Collections.Generic;
using ElvoLia.Interactors.Commands;

namespace App.Config
{
    internal sealed class ObjectKnowledgeIndex
    {
        private readonly Dictionary<string, ObjectKnowledge> objectsById;

        internal ObjectKnowledgeIndex()
        {
            objectsById = new Dictionary<string, ObjectKnowledge>(StringComparer.Ordinal);
        }

        internal ObjectKnowledgeIndex(List<ObjectKnowledge> objectKnowledges)
            : this()
        {
            AddRange(objectKnowledges);
        }

        internal void AddRange(List<ObjectKnowledge> objectKnowledges)
        {
            if (objectKnowledges == null)
            {
                return;
            }

            for (int i = 0; i < objectKnowledges.Count; i++)
            {
                Add(objectKnowledges[i]);
            }
        }

        internal void Add(ObjectKnowledge objectKnowledge)
        {
            if (objectKnowledge == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(objectKnowledge.Id) && !objectsById.ContainsKey(objectKnowledge.Id))
            {
                objectsById.Add(objectKnowledge.Id, objectKnowledge);
            }
        }

        /// <summary>
        /// Looks up the argument's Id and returns the stored object, which may be a different
        /// instance sharing that id. Returns false for null input or an empty id.
        /// </summary>
        internal bool TryGetById(ObjectKnowledge objectKnowledge, out ObjectKnowledge storedObject)
        {
            storedObject = null;
            if (objectKnowledge == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(objectKnowledge.Id) &&
                objectsById.TryGetValue(objectKnowledge.Id, out storedObject))
            {
                return true;
            }

            return false;
        }

        internal bool Contains(ObjectKnowledge objectKnowledge)
        {
            return TryGetById(objectKnowledge, out _);
        }
    }
}
