using UnityEngine;

/// <summary>
/// The town. Each burn step checks whether a tree burns within checkLayers grid cells of it.
/// </summary>
public class CityGenerator : MonoBehaviour
{
    public Vector3 currentCityLocation;
    public ForestDataGenerator forest;
    public int checkLayers;
    public bool closeTreeBurning;

    public void CheckCloseTreeBurning()
    {
        closeTreeBurning = forest.GetLocationOfClosestBurningTree(checkLayers, currentCityLocation).state == TreeState.burning;
    }
}
