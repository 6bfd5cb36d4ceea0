/*
 * Holds the bundle version and build number, which the constructor reads from a JSON text asset in
 * Resources. If the asset cannot be loaded, both values stay null. UpdateBuildNumber sets the
 * build number and writes both values back as a JSON object to the asset's file under
 * Assets/Resources.
 */
using System.IO;
using UnityEngine;

namespace Welvalin.App {
    public class GameVersion {
        public string BundleVersion;
        public string BuildNumber;

        const string FilePath = "Data/Settings/Version";

        const string BundleVersionKey = "BundleVersion";
        const string BuildNumberKey = "BuildNumber";

        public GameVersion() {
            var versionFile = Resources.Load(FilePath, typeof(TextAsset)) as TextAsset;
            if (versionFile == null) {
                return;
            }
            var json = new JSONObject(versionFile.text);
            FromJson(json);
        }

        public void UpdateBuildNumber(string buildNumber) {
            BuildNumber = buildNumber;

            var jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            jsonObject.AddField(BundleVersionKey, BundleVersion);
            jsonObject.AddField(BuildNumberKey, BuildNumber);

            // Resources.Load takes the path without an extension, so .json is appended here to
            // reach the same file.
            File.WriteAllText("Assets/Resources/" + FilePath + ".json", jsonObject.ToString());
        }

        void FromJson(JSONObject jsonObject) {
            BundleVersion = jsonObject[BundleVersionKey].str;
            BuildNumber = jsonObject[BuildNumberKey].str;
        }
    }
}
