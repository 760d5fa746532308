/// <summary>
/// One generated field, such as temperature, as a grid of values.
/// </summary>
public struct MapData
{
    public readonly float[,] heightMap;

    public MapData(float[,] heightMap)
    {
        this.heightMap = heightMap;
    }
}
