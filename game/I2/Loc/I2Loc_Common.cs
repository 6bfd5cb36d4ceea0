/*
 * Shared localization types: a translation request record, lookups for parameter values and
 * bundled assets, and enums for term kinds, plural forms, language load flags, spreadsheet update
 * modes and translation flags.
 */
namespace I2.Loc
{
	using System;
    using UnityEngine.Networking;
    using UnityEngine;

    public struct TranslationQuery
    {
		public string OrigText, Text;
		public string LanguageCode;
		public string[] TargetLanguagesCode;
		public string[] Results;
		public string[] Tags;
	}

	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public interface IResourceManager_Bundles
	{
		UnityEngine.Object LoadFromBundle(string path, System.Type assetType);
    }

	public enum eTermType
	{
		Text = 0,
		Font,
		Texture,
		AudioClip,
		GameObject,
		Sprite,
		Material,
		Child,
		TextMeshPFont,
        Object
    }

    public enum ePluralType
	{
		Zero, One, Two, Few, Many, Plural
	}

	public enum eLanguageDataFlags
	{
		/// <summary>
		/// These are powers of two, so they can be combined with bitwise OR; DISABLED | NOT_LOADED
		/// is 5, which has no named member of its own.
		/// </summary>
		DISABLED	= 1,
		KEEP_LOADED	= 2,
		NOT_LOADED	= 4
	}

	public enum eSpreadsheetUpdateMode { None = 0, Replace = 1, Merge = 2, AddNewTerms = 3		};

    public enum TranslationFlag :byte { Normal = 1, AutoTranslated = 2 }
}
