using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time, each from an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    /// <summary>The example scene from an empty engine, with chance seeded; no frame run yet.</summary>
    public static ExampleScene Build()
    {
        Engine.Reset();
        Random.InitState(7);
        return ExampleScene.Build();
    }

    /// <summary>The example scene after its first frame: the start has run.</summary>
    public static ExampleScene Started()
    {
        ExampleScene scene = Build();
        Engine.Step(0.1f);
        return scene;
    }

    public static T Private<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>The start's burning patch: the first entries of the list and of its history.</summary>
    public static List<TreeIndexes> StartPatch(ForestDataGenerator forest)
    {
        return forest.burningIndexes.Take(forest.burningCountHistory[0]).ToList();
    }

    public static int Count(ForestDataGenerator forest, TreeState state)
    {
        return forest.forestArray.Cast<TreeData>().Count(tree => tree.state == state);
    }

    public static float DistanceToCity(ExampleScene scene, TreeData tree)
    {
        return Vector3.Distance(new Vector3(tree.localPosition.x, 5, tree.localPosition.z), scene.city.currentCityLocation);
    }
}
