using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;

/// <summary>
/// Sets each runtime script's execution order from its ExecutionOrder, ExecuteAfter and
/// ExecuteBefore marks when the scripts load.
/// </summary>
[InitializeOnLoad]
public static class ExecutionOrderManager
{
    private static Dictionary<Type, MonoScript> scripts;

    static ExecutionOrderManager()
    {
        scripts = new Dictionary<Type, MonoScript>();
        foreach (var script in MonoImporter.GetAllRuntimeMonoScripts())
        {
            var type = script.GetClass();
            if (type != null)
            {
                scripts[type] = script;
            }
        }

        foreach (var pair in scripts)
        {
            int? order = GetOrder(pair.Key);
            if (order.HasValue && MonoImporter.GetExecutionOrder(pair.Value) != order.Value)
            {
                MonoImporter.SetExecutionOrder(pair.Value, order.Value);
            }
        }
    }

    /// <summary>
    /// The order the marks give, a target's own marks resolved first; null for a class without
    /// marks. Several ExecuteAfter marks run after the latest target, several ExecuteBefore marks
    /// before the earliest.
    /// </summary>
    private static int? GetOrder(Type type)
    {
        var order = type.GetCustomAttributes(typeof(ExecutionOrderAttribute), true).Cast<ExecutionOrderAttribute>().FirstOrDefault();
        if (order != null)
        {
            return order.order;
        }

        var after = type.GetCustomAttributes(typeof(ExecuteAfterAttribute), true).Cast<ExecuteAfterAttribute>().ToList();
        if (after.Count > 0)
        {
            return after.Max(a => TargetOrder(a.targetType) + a.orderIncrease);
        }

        var before = type.GetCustomAttributes(typeof(ExecuteBeforeAttribute), true).Cast<ExecuteBeforeAttribute>().ToList();
        if (before.Count > 0)
        {
            return before.Min(b => TargetOrder(b.targetType) - b.orderDecrease);
        }

        return null;
    }

    private static int TargetOrder(Type target)
    {
        return GetOrder(target) ?? (scripts.TryGetValue(target, out var script) ? MonoImporter.GetExecutionOrder(script) : 0);
    }
}
