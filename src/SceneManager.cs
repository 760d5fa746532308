using UnityEngine;

/// <summary>
/// Holds the settings of an episode and starts it: the forest is planted, the network drawn and the
/// fire lit.
/// </summary>
public class SceneManager : MonoBehaviour
{
    public enum Communication
    {
        None,
        Broadcasting
    }

    public static SceneManager Instance;

    public int neighbourCount;
    public Communication communication;
    public bool training;

    public ForestDataGenerator forest;
    public CreateNetwork network;
    public int fireSize;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        forest.InitiateForest();
        network.InitilizingNetwork();
        if (forest.initiateFireAtRandom)
        {
            forest.InitiateFireAtLocation(Vector3.zero, fireSize);
        }
        else
        {
            forest.InitiateFire();
        }
    }
}
