/*
 * Loads startup data: every CSV-backed model table through its static BaseModel load, the sprite
 * indexes of the main atlases, and the audio clips. CSV models are found by reflection as types T
 * whose direct base class is BaseModel<T> and that have a TextAsset of their own name under the
 * CSV resource path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GarnoVik.Loading
{
    public class AssetLoaderHelper
    {
        private static readonly string[] ATLASES = {
            ResourcePaths.FullAtlasBuildingsAndEnv,
            ResourcePaths.FullAtlasGui,
            ResourcePaths.FullAtlasBigMap,
            ResourcePaths.FullAtlasPveMonsters,
            ResourcePaths.FullAtlasUnitsAndProjectiles
        };

        public void loadLanguageCSVOnly()
        {
            BaseModel<TextModel>.load();
        }

        public IEnumerator loadCSV(Action<float> progress)
        {
            IList<Type> models = getModelsWithCSV();
            for (int i = 0; i < models.Count; i++)
            {
                // Progress is reported before each table and a frame is yielded so it can be
                // shown. With 4 tables it reports 0, 0.25, 0.5 and 0.75, then 1; with no tables it
                // reports only 1.
                progress((float)i / models.Count);
                yield return null;
                loadTable(models[i]);
            }
            progress(1f);
        }

        public void loadTextures()
        {
            for (int i = 0; i < ATLASES.Length; i++)
            {
                SpriteCache.Instance.spriteInfo(ATLASES[i]);
            }
        }

        public void loadSounds()
        {
            Resources.LoadAll<AudioClip>(ResourcePaths.AudioPath);
        }

        private void loadTable(Type model)
        {
            typeof(BaseModel<>).MakeGenericType(model).GetMethod("load", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }

        private IList<Type> getModelsWithCSV()
        {
            List<Type> models = new List<Type>();
            foreach (Type type in typeof(AssetLoaderHelper).Assembly.GetTypes())
            {
                Type baseType = type.BaseType;
                if (baseType == null || !baseType.IsGenericType || baseType.GetGenericTypeDefinition() != typeof(BaseModel<>) || baseType.GetGenericArguments()[0] != type)
                    continue;
                if (Resources.Load<TextAsset>(ResourcePaths.csv + ResourcePaths.pathSeparator + type.Name) != null)
                    models.Add(type);
            }
            // Sorting by name gives a fixed load order whatever order GetTypes returns the types
            // in.
            models.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return models;
        }
    }
}
