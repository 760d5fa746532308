/*
 * Drives the fire scene through engine steps and checks the forest: planting, tree heights and
 * particles, where fires start and how they spread, smoke sinking and being removed, burn-out,
 * water drops, the tree searches, re-planting and the city's warning. Each test builds a fresh
 * scene through Scene, most of them after its first frame, and reads private fields by reflection
 * where the forest exposes none. Burning trees show both in the states of forestArray and in
 * burningIndexes, whose per-step counts sit in burningCountHistory, and several tests check these
 * against each other.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ForestTests
{
    [Fact]
    public void TheStartPlantsTheForestLightsTheFireAndLinksTheAgents()
    {
        ExampleScene scene = Scene.Started();

        Assert.True(Scene.Count(scene.forest, TreeState.existing) > 10000);
        Assert.True(scene.forest.burning);
        Assert.True(Scene.Count(scene.forest, TreeState.burning) > 15);
        // Each agent's closestNodes must be the two other agents nearest it, in order of distance.
        // OrderBy is stable, so ties keep the order of the agent list.
        foreach (GameObject agent in scene.agents.Agents)
        {
            Node node = agent.GetComponent<Node>();
            IEnumerable<Node> nearest = scene.agents.Agents.Select(a => a.GetComponent<Node>()).Where(n => n != node)
                .OrderBy(n => Vector3.Distance(n.transform.position, node.transform.position)).Take(2);
            Assert.Equal(nearest, node.closestNodes);
        }
    }

    [Fact]
    public void EachTreeStandsBetweenHeights10And100AwayFromTheCityWithItsOwnParticle()
    {
        ExampleScene scene = Scene.Started();
        ParticleSystem system = Scene.Private<ParticleSystem>(scene.forest, "system");
        // The buffer holds maxParticles entries so that GetParticles can return every live
        // particle. Their count must equal the number of trees in any existing state, burning or
        // wet included.
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[system.main.maxParticles];
        int count = system.GetParticles(particles);
        List<TreeData> trees = scene.forest.forestArray.Cast<TreeData>().Where(t => t.state != TreeState.notExisting).ToList();

        Assert.Equal(trees.Count, count);
        foreach (TreeData tree in trees)
        {
            Assert.InRange(tree.height, 10f, 100f);
            Vector3 city = scene.city.currentCityLocation;
            // Distance to the city is measured on x and z only.
            Assert.True(Vector2.Distance(new Vector2(tree.position.x, tree.position.z), new Vector2(city.x, city.z)) > 100);
            // Each tree's particle, found at the index the tree keeps, must sit 20 units above the
            // tree.
            Assert.Equal(tree.position + Vector3.up * 20, particles[tree.particleIndex].position);
        }
    }

    [Fact]
    public void TheFireFromTheFieldsStartsOnMoreThan15TreesFarFromTheCity()
    {
        ExampleScene scene = Scene.Started();
        ForestDataGenerator forest = scene.forest;
        List<TreeIndexes> patch = Scene.StartPatch(forest);
        // Starts are sampled on every tenth row and column: one such cell is in the 5 x 5 patch.
        TreeIndexes start = patch.Single(t => t.i % 10 == 0 && t.j % 10 == 0);

        Assert.True(patch.Count > 15);
        // DistanceToCity measures from the tree's local x and z at height 5 to the city location.
        Assert.True(Scene.DistanceToCity(scene, forest.forestArray[start.i, start.j]) > 300);
    }

    [Fact]
    public void TheFireAtAPlaceBurnsTheAskedPatchFarFromTheCity()
    {
        ExampleScene scene = Scene.Build();
        // With this flag set before the first step, the start patch must hold exactly fireSize
        // distinct cells.
        scene.forest.initiateFireAtRandom = true;
        Engine.Step(0.1f);
        ForestDataGenerator forest = scene.forest;
        List<TreeIndexes> patch = Scene.StartPatch(forest);

        // Distinct is applied so that a cell listed twice is not counted twice.
        Assert.Equal(scene.sceneManager.fireSize, patch.Select(t => (t.i, t.j)).Distinct().Count());
        Assert.True(Scene.DistanceToCity(scene, forest.forestArray[patch[0].i, patch[0].j]) > 300);
    }

    [Fact]
    public void TheFireSpreadsAndItsSmokeSinksAway()
    {
        ExampleScene scene = Scene.Started();
        int atStart = Scene.Count(scene.forest, TreeState.burning);
        for (int second = 0; second < 3; second++)
        {
            Engine.Step(1f);
        }
        Queue<GameObject> smoke = Scene.Private<Queue<GameObject>>(scene.forest, "allFireAndSmoke");
        // The start's smoke stays; each burn step spawns smoke that sinks.
        GameObject sinking = smoke.ElementAt(1);
        float height = sinking.transform.position.y;

        Assert.True(Scene.Count(scene.forest, TreeState.burning) > atStart);
        // Two more seconds let the chosen smoke sink below the height read before.
        Engine.Step(1f);
        Engine.Step(1f);
        Assert.True(sinking.transform.position.y < height);
        for (int second = 0; second < 60; second++)
        {
            Engine.Step(1f);
        }
        // A destroyed Unity object converts to false. Within the 60 seconds the sinking smoke must
        // be gone, while the start's smoke, first in the queue, remains.
        Assert.False(sinking);
        Assert.True(smoke.First());
        // The history holds at most ten step counts, and their sum must equal the length of
        // burningIndexes, so the two cover the same entries.
        Assert.True(scene.forest.burningCountHistory.Count <= 10);
        Assert.Equal(scene.forest.burningCountHistory.Sum(), scene.forest.burningIndexes.Count);

        // A step a game second, whatever the time scale: 40 frames of 0.1 game seconds.
        Time.timeScale = 4;
        int steps = 0;
        for (int frame = 0; frame < 40; frame++)
        {
            List<TreeIndexes> list = scene.forest.burningIndexes;
            Engine.Step(0.025f);
            // A spread step shows as burningIndexes being replaced by a new list, so comparing
            // references counts steps. The 40 frames give 4 game seconds, which is 4 steps, or 3
            // if the time carried over falls just short.
            steps += list == scene.forest.burningIndexes ? 0 : 1;
        }
        Assert.InRange(steps, 3, 4);

        // Burnt out, the fire leaves no tree burning.
        for (int second = 0; second < 2000 && scene.forest.burning; second++)
        {
            Engine.Step(1f);
        }
        Assert.False(scene.forest.burning);
        Assert.Equal(0, Scene.Count(scene.forest, TreeState.burning));
    }

    [Fact]
    public void WaterOnABurningPatchWetsTheTreesWithin30Units()
    {
        ExampleScene scene = Scene.Started();
        ForestDataGenerator forest = scene.forest;
        TreeIndexes fire = forest.burningIndexes[0];
        Vector3 location = forest.forestArray[fire.i, fire.j].localPosition;
        // All 400 x 400 states are copied first, so the changes made by the drop can be found
        // afterwards.
        TreeState[,] before = new TreeState[400, 400];
        for (int i = 0; i < 400; i++)
        {
            for (int j = 0; j < 400; j++)
            {
                before[i, j] = forest.forestArray[i, j].state;
            }
        }

        // The two counts are checked below: standing trees that turned wet, then burning trees
        // that turned wet.
        int[] counts = forest.DropWaterAtLocation(location);

        int saved = 0, putOut = 0;
        for (int i = 0; i < 400; i++)
        {
            for (int j = 0; j < 400; j++)
            {
                TreeData tree = forest.forestArray[i, j];
                if (before[i, j] != tree.state)
                {
                    Assert.Equal(TreeState.wet, tree.state);
                    // Only trees within 30 units of the drop, measured in 3D on localPosition, may
                    // change.
                    Assert.True(Vector3.Distance(location, tree.localPosition) <= 30);
                    saved += before[i, j] == TreeState.existing ? 1 : 0;
                    putOut += before[i, j] == TreeState.burning ? 1 : 0;
                }
            }
        }
        Assert.True(putOut > 0);
        Assert.Equal(new[] { saved, putOut }, counts);

        // Put out, a tree spreads no more: the next step lights only trees near one still burning.
        List<TreeData> stillBurning = forest.forestArray.Cast<TreeData>().Where(t => t.state == TreeState.burning).ToList();
        List<TreeIndexes> list = forest.burningIndexes;
        // Frames run until a spread step replaces the list.
        while (list == forest.burningIndexes)
        {
            Engine.Step(0.1f);
        }
        // The last history entry counts the trees lit by that step, and they form the tail of the
        // new list.
        IEnumerable<TreeData> lit = forest.burningIndexes.TakeLast(forest.burningCountHistory.Last()).Select(t => forest.forestArray[t.i, t.j]);
        // Each tree just lit must lie within 10 units of a tree that was still burning after the
        // drop.
        Assert.All(lit, tree => Assert.Contains(stillBurning, b => Vector3.Distance(b.localPosition, tree.localPosition) <= 10));
    }

    [Fact]
    public void TheSearchesFindWhatTheyName()
    {
        ExampleScene scene = Scene.Started();
        ForestDataGenerator forest = scene.forest;
        TreeIndexes fire = forest.burningIndexes[0];
        // The (9, 0, 9) offset puts the query point about 12.7 units from a burning tree.
        Vector3 near = forest.forestArray[fire.i, fire.j].localPosition + new Vector3(9, 0, 9);

        TreeData closest = forest.GetLocationOfClosestTreeBFS(near, TreeState.existing);
        List<TreeData> trees = forest.GetLocationsOfClosestTrees(3, near);
        TreeData burning = forest.GetLocationOfClosestBurningTree(5, near);

        Assert.Equal(TreeState.existing, closest.state);
        // Only x and z count here, and the closest standing tree must lie within 15 units of the
        // query point.
        Assert.True(Vector3.Distance(new Vector3(near.x, 0, near.z), new Vector3(closest.position.x, 0, closest.position.z)) < 15);
        Assert.NotEmpty(trees);
        Assert.All(trees, t => Assert.Equal(TreeState.existing, t.state));
        // Only the x coordinate is bounded, to within 12 units of the query point.
        Assert.All(trees, t => Assert.InRange(t.position.x, near.x - 12, near.x + 12));
        Assert.Equal(TreeState.burning, burning.state);
        float nearestBurning = forest.forestArray.Cast<TreeData>().Where(t => t.state == TreeState.burning).Min(t => Vector3.Distance(near, t.localPosition));
        // The burning tree returned must match the true minimum distance over all burning trees.
        Assert.Equal(nearestBurning, Vector3.Distance(near, burning.localPosition));
    }

    [Fact]
    public void TheSearchesGiveNoTreeWhereNoneIsFound()
    {
        ExampleScene scene = Scene.Started();

        // Searches that find nothing return a tree whose state is notExisting, not null, so .state
        // can be read directly.
        Assert.Equal(TreeState.notExisting, scene.forest.GetLocationOfClosestBurningTree(5, scene.city.currentCityLocation).state);
        Assert.Equal(TreeState.notExisting, scene.forest.GetLocationOfClosestTreeBFS(Vector3.zero, TreeState.wet, 10).state);
    }

    [Fact]
    public void ANewForestHasNoFireAndAFreshParticleSystem()
    {
        ExampleScene scene = Scene.Started();
        ParticleSystem old = Scene.Private<ParticleSystem>(scene.forest, "system");

        scene.forest.InitiateForest();
        Engine.Step(0.1f);

        ParticleSystem system = Scene.Private<ParticleSystem>(scene.forest, "system");
        // Re-planting destroys the old particle system, so it converts to false, and makes a new
        // one.
        Assert.False(old);
        Assert.True(system);
        Assert.Equal(0, Scene.Count(scene.forest, TreeState.burning));
        // A buffer of 160000, the 400 x 400 cells, leaves room for every tree. A fresh forest's
        // particles must equal its standing trees.
        Assert.Equal(Scene.Count(scene.forest, TreeState.existing), system.GetParticles(new ParticleSystem.Particle[160000]));
        Assert.False(scene.forest.burning);
    }

    [Fact]
    public void TheCityIsWarnedOnceATreeNearItBurns()
    {
        ExampleScene scene = Scene.Started();
        Assert.False(scene.city.closeTreeBurning);

        TreeData tree = scene.forest.GetLocationOfClosestTreeBFS(scene.city.currentCityLocation, TreeState.existing);
        // The tree is set burning directly, without any spread. Fifteen frames of 0.1 give the
        // city 1.5 seconds to notice.
        tree.state = TreeState.burning;
        for (int frame = 0; frame < 15; frame++)
        {
            Engine.Step(0.1f);
        }

        Assert.True(scene.city.closeTreeBurning);
    }
}
