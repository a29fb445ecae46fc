/*
 * Turns objects into encrypted text and back. Values are written to JSON with Json.NET, the UTF-8
 * bytes are encrypted with AES under a 32-byte key made by SHA-256 hashing a shared text value,
 * and the random IV is prepended before base64 encoding. Deserialize undoes the same steps in
 * reverse, so both directions depend on this class's key and settings. A nested contract resolver
 * trims the JSON for common Unity vector, color and rect types down to their component fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ElvoLia.Database.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TicketProcessing;
using UnityEngine;

namespace AnimatorExport
{
	internal static class JsonEncryption
	{
		private static byte[] GetHashBytes(string key)
		{
			using (var sha256 = SHA256.Create())
			{
				return sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
			}
		}

		/// <summary>
		/// Computed once when the class is first used. SHA-256 always yields 32 bytes, so the AES
		/// key is 256 bits whatever the text length.
		/// </summary>
		private static readonly byte[] _key = GetHashBytes(GlobalState.Text10);

		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			ContractResolver = new UnityTypeContractResolver()
		};

		internal static JsonSerializerSettings GetJsonSettings()
		{
			return JsonSettings;
		}

		internal static string Serialize<T>(T data)
		{
			return Encrypt(JsonConvert.SerializeObject((object)data as CachedData, JsonSettings));
		}

		internal static T Deserialize<T>(string data)
		{
			return JsonConvert.DeserializeObject<T>(Decrypt(data), JsonSettings);
		}

		private static string Encrypt(string plainText)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				// A fresh random IV on each call means encrypting the same text twice gives
				// different output. Decrypt recovers the IV from the first block of the payload.
				aes.GenerateIV();

				using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
				{
					byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
					byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
					// The layout is IV then ciphertext. For example, a 20-byte plaintext pads to
					// 32 cipher bytes under the default PKCS7 padding, giving 16 + 32 = 48 bytes
					// and 64 base64 characters.
					byte[] result = new byte[aes.IV.Length + cipherBytes.Length];
					Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
					Buffer.BlockCopy(cipherBytes, 0, result, aes.IV.Length, cipherBytes.Length);
					return Convert.ToBase64String(result);
				}
			}
		}

		private static string Decrypt(string cipherText)
		{
			byte[] fullBytes = Convert.FromBase64String(cipherText);

			using (Aes aes = Aes.Create())
			{
				aes.Key = _key;
				// BlockSize is 128 bits, so the first 16 bytes are taken as the IV. An input
				// shorter than that makes the next array length negative and throws. A wrong key
				// or altered data usually fails on padding with a CryptographicException.
				byte[] iv = new byte[aes.BlockSize / 8];
				byte[] cipherBytes = new byte[fullBytes.Length - iv.Length];
				Buffer.BlockCopy(fullBytes, 0, iv, 0, iv.Length);
				Buffer.BlockCopy(fullBytes, iv.Length, cipherBytes, 0, cipherBytes.Length);
				aes.IV = iv;

				using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
					return System.Text.Encoding.UTF8.GetString(plainBytes);
				}
			}
		}

		private sealed class UnityTypeContractResolver : DefaultContractResolver
		{
			protected override System.Collections.Generic.IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) {
				var props = base.CreateProperties(type, memberSerialization);
				// Types without an allow list keep every property Json.NET would normally write.
				if (!TypeProps.TryGetValue(type, out var allowList)) {
					return props;
				}
				// Names match ignoring case. Vector3 keeps x, y and z, while computed properties
				// such as normalized and magnitude are dropped.
				var allowedNames = new System.Collections.Generic.HashSet<string>(allowList, StringComparer.OrdinalIgnoreCase);
				return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(props, p => allowedNames.Contains(p.PropertyName)));
			}
			private static readonly System.Collections.Generic.Dictionary<Type, string[]> TypeProps = new System.Collections.Generic.Dictionary<Type, string[]>
			{
				{ typeof(Vector2), new[] { "x", "y" } },
				{ typeof(Vector2Int), new[] { "x", "y" } },
				{ typeof(Vector3), new[] { "x", "y", "z" } },
				{ typeof(Vector3Int), new[] { "x", "y", "z" } },
				{ typeof(Vector4), new[] { "x", "y", "z", "w" } },
				{ typeof(Quaternion), new[] { "x", "y", "z", "w" } },
				{ typeof(Color), new[] { "r", "g", "b", "a" } },
				{ typeof(Color32), new[] { "r", "g", "b", "a" } },
				{ typeof(Rect), new[] { "x", "y", "width", "height" } },
				{ typeof(RectInt), new[] { "x", "y", "width", "height" } },
			};

		}
	}
}
