using UnityEngine;

namespace Welvalin.App.Server.Managers
{
    public static class SettingsFileManager
    {
        /// <summary>
        /// Return path for game level data
        /// </summary>
        /// <param name="levelId">Level Id</param>
        /// <returns>path</returns>
        public static string GetLevelDataPath(string levelId)
        {
            return Application.persistentDataPath + "/Resources/Data/Levels/Level" + levelId + ".json";
        }

        /// <summary>
        /// Return path for game settings data
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>path</returns>
        public static string GetSettingsDataPath(string fileName)
        {
            var fileToWrite = fileName;
            var forMatches = fileName.Split('/');

            if (forMatches.Length > 1)
            {
                fileToWrite = forMatches[forMatches.Length - 1];
            }

            return Application.persistentDataPath + "/Resources/Data/Settings/" + fileToWrite + ".json";
        }
    }
}
