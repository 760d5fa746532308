using UnityEngine;

/// <summary>
/// Builds the terrain: Perlin noise lowered toward the edges by the falloff map, laid as a grid
/// mesh centred on the origin into the MeshFilter and MeshCollider of terrainMesh.
/// </summary>
public class TerrainGenerator : MonoBehaviour
{
    public int mapChunkSize = 241;
    public GameObject terrainMesh;
    public float noiseScale;
    public Vector2 offset;
    public float heightMultiplier;
    public float[,] falloffMap;

    private void Awake()
    {
        int size = mapChunkSize + 2;
        falloffMap = FalloffGenerator.GenerateFallofMap(size);
        float[,] heightMap = new EnvNoise(noiseScale, offset, 0, size, size).GenerateNoiseMap(true);
        float centre = (size - 1) / 2f;
        Vector3[] vertices = new Vector3[size * size];
        int[] triangles = new int[(size - 1) * (size - 1) * 6];
        int t = 0;

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float height = Mathf.Clamp01(heightMap[x, y] - falloffMap[x, y]) * heightMultiplier;
                // Row y lies at z = -(y - centre), the way EnvDataGenerator reads its fields.
                vertices[y * size + x] = new Vector3(x - centre, height, -(y - centre));
                if (x < size - 1 && y < size - 1)
                {
                    int v = y * size + x;
                    triangles[t++] = v;
                    triangles[t++] = v + size + 1;
                    triangles[t++] = v + size;
                    triangles[t++] = v + size + 1;
                    triangles[t++] = v;
                    triangles[t++] = v + 1;
                }
            }
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        terrainMesh.GetComponent<MeshFilter>().mesh = mesh;
        terrainMesh.GetComponent<MeshCollider>().sharedMesh = mesh;
    }
}
