using UnityEngine;

/// <summary>
/// The wind: one main direction, the same everywhere. windContainer holds what shows it.
/// </summary>
public class Wind : MonoBehaviour
{
    public Vector3 mainWindCurrentDir;
    public GameObject windContainer;

    public Vector3 GetWindAtLocation(Vector3 position)
    {
        return mainWindCurrentDir;
    }
}
