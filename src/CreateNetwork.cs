/*
 * Draws, and keeps current, a picture of each agent's nearest neighbours. Each agent gets a ring
 * above it, a sphere lifted to height 200 over its ground position, a tapered pointer line under
 * the sphere, and link lines at that height to up to closestCount nearest nodes. Awake reads the
 * neighbour count, and whether communication is Broadcasting, from SceneManager.Instance.
 * InitilizingNetwork runs once AM holds its agents: it collects their Node components and has
 * DrawNetwork create every object, after which Update has UpdateNetwork move those objects each
 * frame. Both passes also rewrite each node's closestNodes array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreateNetwork : MonoBehaviour
{
    public AgentManager AM;
    public Node[] nodes;
    public Material mat;
    /// <summary>
    /// Neighbour links per node, taken from SceneManager in Awake; zero or less turns the whole
    /// network off.
    /// </summary>
    private int closestCount;
    public GameObject ring;
    public GameObject objectContainer;
    public bool dynamic;
    /// <summary>
    /// Links longer than this are hidden by UpdateNetwork and left out of closestNodes; DrawNetwork
    /// does not use it.
    /// </summary>
    public float distanceThreshold;

    private GameObject[] rings;
    private GameObject[] spheres;
    /// <summary>
    /// Flat store of link lines: node i's j-th nearest link sits at i * closestCount + j, so with
    /// closestCount 3 the second link of node 2 is at index 7.
    /// </summary>
    private GameObject[] lines;
    private GameObject[] pointerLines;
    /// <summary>
    /// Set by InitilizingNetwork even when nothing was drawn; Update also checks closestCount and
    /// communication, so UpdateNetwork never runs on unallocated arrays.
    /// </summary>
    private bool instantiated = false;
    private bool communication;

    private void Awake()
    {
        closestCount = SceneManager.Instance.neighbourCount;
        communication = SceneManager.Instance.communication == SceneManager.Communication.Broadcasting;
        
    }

    public void InitilizingNetwork()
    {
        if (closestCount > 0 && communication)
        {
            nodes = new Node[AM.agentCount];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = AM.Agents[i].GetComponent<Node>();
            }
            DrawNetwork(nodes);
            objectContainer.SetActive(true);
        }
        instantiated = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (closestCount > 0 && communication && instantiated)
        {

            UpdateNetwork();

        }
    }

    public void UpdateNetwork()
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            // Distances from node i to every other node, keyed by index; each j is added once, so
            // Add never meets a duplicate key.
            Dictionary<int, float> closest = new Dictionary<int, float>();
            for (int j = 0; j < nodes.Length; j++)
            {
                if (j != i)
                {
                    
                    float distance = Vector3.Distance(nodes[i].transform.position, nodes[j].transform.position);
                    closest.Add(j, distance);
                }
            }
            // Indices of the other nodes ordered nearest first; ElementAt(j) below gives the j-th
            // nearest.
            IEnumerable<KeyValuePair<int, float>> closestNum = closest.OrderBy(i => i.Value);
            Vector3 position;
            position = nodes[i].transform.position;
            rings[i].transform.position = position + Vector3.up * 20;
            // Sphere and pointer hang over the agent's ground position at height 200, whatever the
            // agent's own height.
            position = new Vector3(position.x, 0, position.z);
            position += Vector3.up * 200;
            spheres[i].transform.position = position;
            LineRenderer lr = pointerLines[i].GetComponent<LineRenderer>();
            lr.SetPosition(0, position);
            lr.SetPosition(1, position+Vector3.down*50);
            // A fresh array each frame, so neighbours beyond distanceThreshold stay null in it.
            nodes[i].closestNodes = new Node[closestCount];
            for (int j = 0; j < closestCount; j++)
            {
                // With n nodes only n - 1 neighbours exist, so slots past that are skipped when
                // closestCount is large.
                if (j < nodes.Length - 1)
                {
                    
                    if (closestNum.ElementAt(j).Value < distanceThreshold)
                    {
                        lines[i * closestCount + j].SetActive(true);
                        Vector3 start;
                        start = nodes[i].transform.position;
                        start = new Vector3(start.x, 0, start.z);
                        Vector3 end;
                        end = nodes[closestNum.ElementAt(j).Key].transform.position;
                        end = new Vector3(end.x, 0, end.z);
                        LineRenderer l = lines[i * closestCount + j].GetComponent<LineRenderer>();
                        l.SetPosition(0, start + Vector3.up * 200);
                        l.SetPosition(1, end + Vector3.up * 200);
                        nodes[i].closestNodes[j] = nodes[closestNum.ElementAt(j).Key];
                    }
                    else
                    {
                        if (lines[i * closestCount + j] != null)
                        {
                            lines[i * closestCount + j].SetActive(false);
                        }
                    }
                }

            }

        }
    }

    /// <summary>
    /// Creates every ring, sphere, pointer and link at the nodes' current positions. Array sizes
    /// are read from the nodes field, so that field must already hold the same nodes as the
    /// parameter, as it does when called from InitilizingNetwork.
    /// </summary>
    public void DrawNetwork(Node[] nodes)
    {
        rings = new GameObject[this.nodes.Length];
        spheres = new GameObject[this.nodes.Length];
        pointerLines = new GameObject[this.nodes.Length];
        lines = new GameObject[closestCount * this.nodes.Length];
        for (int i = 0; i < nodes.Length; i++)
        {
            Dictionary<int, float> closest = new Dictionary<int, float>();
            for (int j = 0; j < nodes.Length; j++)
            {
                if (j != i)
                {
                    
                    float distance = Vector3.Distance(nodes[i].transform.position, nodes[j].transform.position);
                    closest.Add(j, distance);
                }
            }
            IEnumerable<KeyValuePair<int, float>> closestNum = closest.OrderBy(i => i.Value);
            Vector3 position;
            position = nodes[i].transform.position;
            rings[i] = DrawRing(position + Vector3.up * 20);
            position = new Vector3(position.x, 0, position.z);
            position += Vector3.up * 200;
            spheres[i] = DrawSphere(position);
            pointerLines[i] = DrawLine(position, position + Vector3.down * 50,1,0);
            // count stops creation after closestCount links; since j rises with count, j also
            // stays below closestCount, keeping i * closestCount + j inside lines.
            int count = 0;
            nodes[i].closestNodes = new Node[closestCount];
            for (int j = 0; j < closestNum.Count(); j++)
            {
                if (count < closestCount)
                {
                    Vector3 start;
                    start = nodes[i].transform.position;
                    start = new Vector3(start.x, 0, start.z);
                    Vector3 end;
                    end = nodes[closestNum.ElementAt(j).Key].transform.position;
                    end = new Vector3(end.x, 0, end.z);
                    // Each link is drawn whatever its length; UpdateNetwork hides those beyond
                    // distanceThreshold on the next frame.
                    lines[i * closestCount + j] = DrawLine(start + Vector3.up * 200, end + Vector3.up * 200);
                    nodes[i].closestNodes[j] = nodes[closestNum.ElementAt(j).Key];
                    count++;
                }

            }

        }
    }
    /// <summary>
    /// Clones the ring prefab at the given point, scaled by 20 and given mat, and parents it under
    /// objectContainer, so toggling that container shows or hides it with the rest.
    /// </summary>
    private GameObject DrawRing(Vector3 location)
    {
        GameObject circle = Instantiate(ring);
        circle.transform.position = location;
        circle.transform.localScale = Vector3.one*20;
        Renderer renderer = circle.GetComponent<Renderer>();
        renderer.material = mat;
        renderer.sortingOrder = 2;
        circle.transform.parent = objectContainer.transform;
        circle.layer = 5;
        return circle;
    }
    private GameObject DrawSphere(Vector3 location)
    {
        GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        // The collider is removed so the marker sphere takes no part in physics or raycasts.
        Destroy(sphere.GetComponent<SphereCollider>());
        sphere.transform.position = location;
        sphere.transform.localScale = Vector3.one * 20;
        Renderer renderer = sphere.GetComponent<Renderer>();
        renderer.material = mat;
        renderer.sortingOrder = 2;
        sphere.transform.parent = objectContainer.transform;
        sphere.layer = 5;
        return sphere;
    }

    /// <summary>
    /// Creates an empty object with a two-point LineRenderer from start to end; the optional widths
    /// let the pointer line taper from 1 to 0 while links keep width 1.
    /// </summary>
    private GameObject DrawLine(Vector3 start, Vector3 end, float lineWidthStart = 1, float lineWidthEnd = 1)
    {
        GameObject myLine = new GameObject();
        myLine.transform.parent = objectContainer.transform;
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = mat;
        lr.startWidth = lineWidthStart;
        lr.endWidth = lineWidthEnd;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);

        lr.sortingOrder = 2;
        myLine.layer = 5;
        return myLine;
    }
}
