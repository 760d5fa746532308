using UnityEngine;

/// <summary>
/// Spawns agentCount agents from the agent prefab at random x and z within spawnRange of this
/// object.
/// </summary>
public class AgentManager : MonoBehaviour
{
    public GameObject agentPrefab;
    public int agentCount;
    public float spawnRange;
    public GameObject[] Agents;

    private void Awake()
    {
        Agents = new GameObject[agentCount];
        for (int i = 0; i < agentCount; i++)
        {
            Vector3 offset = new Vector3(Random.Range(-spawnRange, spawnRange), 0, Random.Range(-spawnRange, spawnRange));
            Agents[i] = Instantiate(agentPrefab, transform.position + offset, Quaternion.identity, transform);
        }
    }
}
