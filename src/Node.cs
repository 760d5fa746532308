using UnityEngine;

/// <summary>
/// Carried by each agent. CreateNetwork fills closestNodes with the agent's nearest neighbours.
/// </summary>
public class Node : MonoBehaviour
{
    public Node[] closestNodes;
}
