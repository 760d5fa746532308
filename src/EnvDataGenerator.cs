/*
 * Holds one environmental field as a square Perlin noise map two cells wider than the terrain
 * chunk. The map is built in Awake and, while update is set, shifted along the wind and rebuilt
 * every frame; GetDataAtLocation reads it at a world position.
 */
using UnityEngine;

public class EnvDataGenerator : MonoBehaviour
{
    public MapData data;
    public TerrainGenerator TG;
    public Gradient gradient;
    public float scale;
    public float shiftStepSize;
    EnvNoise envNoise;
    public Vector2 startingPosition;
    public Wind wind;
    private int mapChunkSize = 241;
    public bool update = false;

    public bool applyFallOff;

    private void Awake()
    {

        mapChunkSize = TG.mapChunkSize;
        envNoise = new EnvNoise(scale, startingPosition, shiftStepSize, mapChunkSize+2,mapChunkSize+2);
        data = GenerateMapData();
    }
    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
        if (update)
        {
            // ShiftField subtracts its argument times the step, so passing the negated wind moves
            // the noise origin along the wind direction.
            envNoise.ShiftField(-wind.mainWindCurrentDir);
  
            data = GenerateMapData();
        }

    }

    public float GetDataAtLocation(Vector3 position)
    {
        float size = mapChunkSize * TG.terrainMesh.transform.localScale.x/2;
        float from1 = -size, to1 = size;
        // World x from -size to size maps onto indices 0 to length - 1, and z runs the other way.
        // With chunk 241 and terrain scale 10, size is 1205 and the map is 243 wide, so x = 0
        // gives index 121. Positions outside that square give indices outside the array.
        int x = Mathf.FloorToInt(Remap(position.x, from1, to1, 0, data.heightMap.GetLength(0)-1));
        int z = Mathf.FloorToInt(Remap(position.z, from1, to1,  data.heightMap.GetLength(0) -1, 0));

        return data.heightMap[x, z];
    }

    public MapData GenerateMapData()
    {
        MapData data = new MapData(envNoise.GenerateNoiseMap(true));
        return data;
    }

    public float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
