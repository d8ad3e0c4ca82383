// Stand-in for the Unity editor's script side (UnityEditor): [InitializeOnLoad], the game's runtime
// scripts and their execution order, which the engine stand-in's player loop follows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializeOnLoadAttribute : Attribute { }

    public class MonoScript : UnityEngine.Object
    {
        internal Type type;

        public Type GetClass() => type;
    }

    public class MonoImporter
    {
        private static readonly Dictionary<Type, MonoScript> scripts = new Dictionary<Type, MonoScript>();
        private static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        /// <summary>A script for each MonoBehaviour class of the loaded game assemblies.</summary>
        public static MonoScript[] GetAllRuntimeMonoScripts()
        {
            foreach (var type in GameAssemblies().SelectMany(a => a.GetTypes()).Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.ContainsGenericParameters))
            {
                if (!scripts.ContainsKey(type)) scripts[type] = new MonoScript { type = type, name = type.Name };
            }
            return scripts.Values.ToArray();
        }

        public static int GetExecutionOrder(MonoScript script) => OrderOf(script.type);

        public static void SetExecutionOrder(MonoScript script, int order) => orders[script.type] = order;

        internal static int OrderOf(Type type) => orders.TryGetValue(type, out var order) ? order : 0;

        /// <summary>Loaded assemblies that use the engine, this one left out.</summary>
        internal static IEnumerable<Assembly> GameAssemblies()
        {
            var engine = typeof(MonoBehaviour).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => a != engine && !a.IsDynamic && a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name));
        }
    }
}
