/*
 * Stores NimbleBlocks keyed by trimmed id, serialised by Unity and Json.NET under the
 * BlocksById_NBR property name. Methods that touch the dictionary call EnsureBlocks first, so a
 * null dictionary is replaced before use.
 */
using System;
using System.Collections.Generic;
using Localization;
using Newtonsoft.Json;
using UnityEngine;

namespace ElvoLia.Assets
{
	[Serializable]
	internal class NimbleBlockRegistry
	{
		[UnityEngine.SerializeField]
		[JsonProperty("BlocksById_NBR")]
		internal SerializableDictionary<string, NimbleBlock> BlocksById;

		internal NimbleBlockRegistry()
		{
			BlocksById = new SerializableDictionary<string, NimbleBlock>();
		}

		/// <summary>
		/// Keys that trim to the same id overwrite each other, the last in enumeration order
		/// winning; blank keys and null values are skipped, and each block is copied through
		/// NimbleBlock's copy constructor.
		/// </summary>
		internal NimbleBlockRegistry(NimbleBlockRegistry source)
		{
			BlocksById = new SerializableDictionary<string, NimbleBlock>();
			if (source?.BlocksById == null)
			{
				return;
			}
			foreach (KeyValuePair<string, NimbleBlock> blocksById in source.BlocksById)
			{
				if (!string.IsNullOrWhiteSpace(blocksById.Key) && blocksById.Value != null)
				{
					BlocksById[blocksById.Key.Trim()] = new NimbleBlock(blocksById.Value);
				}
			}
		}

		[JsonConstructor]
		internal NimbleBlockRegistry([JsonProperty("BlocksById_NBR")] SerializableDictionary<string, NimbleBlock> blocksById)
		{
			BlocksById = blocksById ?? new SerializableDictionary<string, NimbleBlock>();
		}

		internal void ClearBlocks()
		{
			EnsureBlocks();
			BlocksById.Clear();
		}

		/// <summary>
		/// A block with the same trimmed id replaces the stored one; null or blank-id blocks are
		/// logged and ignored.
		/// </summary>
		internal void AddBlock(NimbleBlock block)
		{
			if (block == null || string.IsNullOrWhiteSpace(block.Id))
			{
				TicketProcessing.Logger.LogNote(StringTable.He());
				return;
			}
			EnsureBlocks();
			BlocksById[block.Id.Trim()] = block;
		}

		internal bool TryGetBlock(string id, out NimbleBlock block)
		{
			block = null;
			if (string.IsNullOrWhiteSpace(id))
			{
				return false;
			}
			EnsureBlocks();
			// A stored null value counts as not found here, whereas ContainsBlock still reports
			// that key as present.
			return BlocksById.TryGetValue(id.Trim(), out block) && block != null;
		}

		internal bool ContainsBlock(string id)
		{
			if (string.IsNullOrWhiteSpace(id))
			{
				return false;
			}
			EnsureBlocks();
			return BlocksById.ContainsKey(id.Trim());
		}

		private void EnsureBlocks()
		{
			if (BlocksById == null)
			{
				BlocksById = new SerializableDictionary<string, NimbleBlock>();
			}
		}
	}
}
