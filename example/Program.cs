using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's frame loop: builds the example scene and steps it at 0.1 s a frame for the game
/// seconds given (30 when none), printing the forest, the network and the city once a game second.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30;
        ExampleScene scene = ExampleScene.Build();
        int frames = Mathf.RoundToInt(seconds * 10);
        for (int frame = 1; frame <= frames; frame++)
        {
            Engine.Step(0.1f);
            if (frame % 10 == 0)
            {
                int[] trees = new int[5];
                foreach (TreeData tree in scene.forest.forestArray)
                {
                    trees[(int)tree.state]++;
                }
                int links = scene.network.nodes == null ? 0 : scene.network.nodes.Sum(node => node.closestNodes.Count(n => n != null));
                System.Console.WriteLine($"t={frame / 10,3}s  living {trees[(int)TreeState.existing],6}  burning {trees[(int)TreeState.burning],5}  wet {trees[(int)TreeState.wet],4}  dead {trees[(int)TreeState.dead],5}  links {links,2}  fire near city {scene.city.closeTreeBurning}");
            }
        }
    }
}
