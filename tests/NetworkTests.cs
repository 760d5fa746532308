/*
 * Checks the agent network: links are redrawn toward each node's nearest agents after a step,
 * links are hidden and neighbours cleared once they lie beyond distanceThreshold, and nothing is
 * built when communication is off.
 */
using UnityEngine;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void LinksFollowTheNearestAgentsAndHideBeyondTheThreshold()
    {
        ExampleScene scene = Scene.Started();
        GameObject[] lines = Scene.Private<GameObject[]>(scene.network, "lines");
        Node node = scene.network.nodes[0];
        Node mover = scene.network.nodes[5];
        // A 3-4-5 offset puts the mover 5 units from node 0, nearer than any other agent and
        // inside the threshold of 10 set below.
        mover.transform.position = node.transform.position + new Vector3(3, 0, 4);
        Engine.Step(0.1f);

        Assert.Equal(mover, node.closestNodes[0]);
        // A link's far end is drawn at height 200, above the neighbour's x and z.
        Assert.Equal(new Vector3(mover.transform.position.x, 200, mover.transform.position.z), lines[0].GetComponent<LineRenderer>().GetPosition(1));
        Assert.True(lines[1].activeSelf);
        scene.network.distanceThreshold = 10;
        Engine.Step(0.1f);
        Assert.True(lines[0].activeSelf);
        Assert.False(lines[1].activeSelf);
        // The second neighbour, now beyond 10 units, is cleared to null and its line is hidden.
        Assert.Null(node.closestNodes[1]);
    }

    [Fact]
    public void WithNoCommunicationNothingIsDrawn()
    {
        ExampleScene scene = Scene.Build();
        scene.sceneManager.communication = SceneManager.Communication.None;
        CreateNetwork network = new GameObject("Silent Network").AddComponent<CreateNetwork>();
        network.AM = scene.agents;
        network.objectContainer = new GameObject("Silent Objects");
        network.objectContainer.SetActive(false);

        network.InitilizingNetwork();
        Engine.Step(0.1f);

        Assert.Null(network.nodes);
        Assert.False(network.objectContainer.activeSelf);
    }
}
