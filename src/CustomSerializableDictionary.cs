/*
 * Declares string-keyed serializable dictionary types, each pairing a key/value pair class with a
 * dictionary class whose OnAfterDeserialize rebuilds its entries from the serialized pair list
 * m_KeyValuePairList. The rebuild clears the dictionary and then adds the pairs in list order. The
 * first pair with a given key keeps that key, and each later duplicate gets a numeric suffix. The
 * seven dictionaries share this logic and differ only in value type, and the enclosing
 * MonoBehaviour has no members of its own.
 */
using UnityEngine;
using Utilities;

public class CustomSerializableDictionary : MonoBehaviour {
	[System.Serializable]
	public class StringIntPair : SerializableKeyValuePair<string, int> { }

	[System.Serializable]
	public class StringIntDictionary : EditableSerializableDictionary<string, int, StringIntPair> {
		/// <summary>
		/// Keys are rewritten only in the dictionary; this method leaves the entries of
		/// m_KeyValuePairList as they were, so duplicates stay in the list and are suffixed again
		/// on every load.
		/// </summary>
		public override void OnAfterDeserialize() {
			// Without Clear, entries from an earlier deserialize would stay, and reloading their
			// keys would send them down the duplicate branch as suffixed copies.
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				// A suffixed key that is already taken moves further up, to key + (i + 1) and so
				// on. A null key from the list would throw.
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					// The suffix starts at the list index, not at 1, and is appended by string
					// concatenation. For keys "a", "b", "a", the third pair is stored as "a2", not
					// "a1".
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringStringPair : SerializableKeyValuePair<string, string> { }	
	[System.Serializable]
	public class StringStringDictionary : EditableSerializableDictionary<string, string, StringStringPair> {
		/// <summary>
		/// Same rebuild as StringIntDictionary, so a change to the duplicate rule has to be
		/// repeated in all seven copies.
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringColorPair : SerializableKeyValuePair<string, Color> { }
	[System.Serializable]
	public class StringColorDictionary : EditableSerializableDictionary<string, Color, StringColorPair> {
		/// <summary>
		/// Same rule as above: two "red" keys at indices 0 and 1 become "red" and "red1".
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringVector3Pair : SerializableKeyValuePair<string, Vector3> { }
	[System.Serializable]
	public class StringVector3Dictionary : EditableSerializableDictionary<string, Vector3, StringVector3Pair> {
		/// <summary>
		/// Same rebuild; only the key can change, and the value is added as read from the list.
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringAmbienceMusicClipsPair : SerializableKeyValuePair<string, AmbienceMusic.AmbienceMusicClips> { }
	[System.Serializable]
	public class StringAmbienceMusicClipsDictionary : EditableSerializableDictionary<string, AmbienceMusic.AmbienceMusicClips, StringAmbienceMusicClipsPair> {
		/// <summary>
		/// Same duplicate handling for AmbienceMusic.AmbienceMusicClips values.
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringMovementSFXPair : SerializableKeyValuePair<string, PlayerSFXController.MovementSFX> { }
	[System.Serializable]
	public class StringMovementSFXDictionary : EditableSerializableDictionary<string, PlayerSFXController.MovementSFX, StringMovementSFXPair> {
		/// <summary>
		/// Same duplicate handling for PlayerSFXController.MovementSFX values.
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}

	[System.Serializable]
	public class StringMinMaxFloatPair : SerializableKeyValuePair<string, MinMaxFloat> { }
	[System.Serializable]
	public class StringMinMaxFloatDictionary : EditableSerializableDictionary<string, MinMaxFloat, StringMinMaxFloatPair> {
		/// <summary>
		/// Two pairs keyed "x" at indices 0 and 3 end up as "x" and "x3".
		/// </summary>
		public override void OnAfterDeserialize() {
			Clear();
			for(int i = 0; i < m_KeyValuePairList.Count; i++) {
				if(!ContainsKey(m_KeyValuePairList[i].Key))
					Add(m_KeyValuePairList[i].Key, m_KeyValuePairList[i].Value);
				else {
					int offset = i;
					while(ContainsKey(m_KeyValuePairList[i].Key + offset))
						++offset;
					Add(m_KeyValuePairList[i].Key + offset, m_KeyValuePairList[i].Value);
				}
			}
		}
	}
}
