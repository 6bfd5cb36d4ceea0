/*
 * Holds one dialog line: its speaker, the localisation key of its text, and a position flag, read
 * from and written to JSON.
 */
using UnityEngine;

namespace Welvalin.Dialogs
{
	public class DialogItem
	{
		private const string IdKey = "Id";
		private const string CharacterKey = "Character";
		private const string TextKey = "Text";
		private const string DownPositionKey = "DownPosition";
		
		public int Id;
		public DialogCharacterType CharacterType;
		public string Text;
		public bool DownPosition;
		
		/// <summary>
		/// Defaults to the Ball speaker, an empty text and DownPosition false.
		/// </summary>
		public DialogItem(int id)
		{
			Id = id;
			CharacterType = DialogCharacterType.Ball;
			Text = string.Empty;
		}

		public DialogItem(JSONObject @object)
		{
			FromJson(@object);
		}

		public JSONObject ToJson()
		{
			var json = new JSONObject();
			json.AddField(IdKey, Id);
			json.AddField(CharacterKey, (int) CharacterType);
			json.AddField(TextKey, Text);
			json.AddField(DownPositionKey, DownPosition);
			
			return json;
		}
		
		private void FromJson(JSONObject @object)
		{
			Id = (int) @object[IdKey].i;
			// The speaker is stored as the enum's integer value in both directions.
			CharacterType = (DialogCharacterType)(int)@object[CharacterKey].i;
			Text = @object[TextKey].str;

			// DownPosition is optional; when the key is missing it stays false.
			if (@object.HasField(DownPositionKey))
			{
				DownPosition = @object[DownPositionKey].b;
			}
		}
	}
}
