/*
 * Checks that the ordering attributes, not the order in which components are added, decide Update
 * order. Three behaviours on one object each append their name to a shared list, and the test
 * clears the list, runs one frame and compares the result.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Execution order.</summary>
public class ExecutionOrderTests : World
{
    /// <summary>
    /// The list is static, so it outlives a single test and must be cleared before each frame is
    /// checked.
    /// </summary>
    public static readonly List<string> Updated = new List<string>();

    [ExecutionOrder(5)]
    public class Marked : MonoBehaviour
    {
        private void Update() => Updated.Add("Marked");
    }

    [ExecuteAfter(typeof(Marked))]
    public class After : MonoBehaviour
    {
        private void Update() => Updated.Add("After");
    }

    [ExecuteBefore(typeof(Marked))]
    public class Before : MonoBehaviour
    {
        private void Update() => Updated.Add("Before");
    }

    [Fact]
    public void BehavioursUpdateInTheOrderTheMarksGive()
    {
        var go = new GameObject("Ordered");
        // Components are added in the reverse of the expected order, so a pass cannot come from
        // add order.
        go.AddComponent<After>();
        go.AddComponent<Marked>();
        go.AddComponent<Before>();
        Updated.Clear();
        Run(0.02f);

        Assert.Equal(new[] { "Before", "Marked", "After" }, Updated);
    }
}
