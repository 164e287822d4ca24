// Stand-in for the Unity engine API, written from this project's calls (not from Unity's sources):
// assets the start registers, else a blank placeholder of the asked type (the art, sound and
// prefab files are not here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        /// <summary>
        /// Called by the start: the object at this path becomes an asset, out of the scene.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                EngineHost.MakeAsset(go);
            }
            registered[path] = asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(GameObject));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        static Object Load(string path, Type type)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset) && type.IsInstanceOfType(asset))
            {
                return asset;
            }
            string key = type.Name + ":" + path;
            if (!placeholders.TryGetValue(key, out asset))
            {
                string lastPart = path.Substring(path.LastIndexOf('/') + 1);
                if (type == typeof(GameObject))
                {
                    GameObject go = new GameObject(lastPart);
                    EngineHost.MakeAsset(go);
                    asset = go;
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(type);
                    asset.name = lastPart;
                }
                placeholders[key] = asset;
            }
            return asset;
        }
    }
}
