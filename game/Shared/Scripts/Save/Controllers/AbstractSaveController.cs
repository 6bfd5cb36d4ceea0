/*
 * Base for save controllers that each name a legacy save file through OldSavePath. The shared
 * methods read, check for and delete that file, and each subclass produces its own save data
 * through PrepareDataForSave.
 */
using System;
using System.IO;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
    public abstract class AbstractSaveController
    {
        protected abstract string OldSavePath { get; }

        public abstract JSONObject PrepareDataForSave();

        /// <summary>
        /// Any read or parse error is swallowed and an empty JSONObject is returned, so callers get
        /// an object even when the file is absent.
        /// </summary>
        public JSONObject LoadOldSave()
        {
            try
            {
                return new JSONObject(File.ReadAllText(OldSavePath), -2, false, false);
            }
            catch (Exception)
            {
            }

            return new JSONObject();
        }

        public bool IsSaveFileExists()
        {
            return File.Exists(OldSavePath);
        }

        public void DeleteOldSaveFile()
        {
            try
            {
                if (File.Exists(OldSavePath))
                {
                    File.Delete(OldSavePath);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
