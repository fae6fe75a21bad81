// Stand-in for BepInEx, the plug-in loader (it can't run here without Unity): the plug-in attribute
// and base class, logging, and the chainloader's part of starting a plug-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }

        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Error = 2, Warning = 4, Info = 16 }

    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        public void LogError(object data) => Logger.Write(LogLevel.Error, SourceName, data);
        public void LogWarning(object data) => Logger.Write(LogLevel.Warning, SourceName, data);
        public void LogInfo(object data) => Logger.Write(LogLevel.Info, SourceName, data);
    }

    /// <summary>Keeps every line logged, as BepInEx's console and log file would show it.</summary>
    public static class Logger
    {
        public static readonly List<string> Lines = new List<string>();

        internal static void Write(LogLevel level, string source, object data)
        {
            string line = $"[{level,-7}:{source}] {data}";
            Lines.Add(line);
            Console.WriteLine(line);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Adds each [BepInPlugin] class of the assembly to a new GameObject of its own, so its Awake runs.</summary>
        public static List<BaseUnityPlugin> LoadPlugins(Assembly assembly) => assembly.GetTypes()
            .Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(BepInPlugin), false))
            .Select(t =>
            {
                var holder = new GameObject(t.GetCustomAttribute<BepInPlugin>().GUID);
                UnityEngine.Object.DontDestroyOnLoad(holder);
                return (BaseUnityPlugin)holder.AddComponent(t);
            })
            .ToList();
    }
}
