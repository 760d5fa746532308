/*
 * Samples a moving window of Perlin noise. The grid keeps a fixed size and spacing, while
 * ShiftField slides its origin, so repeated GenerateNoiseMap calls return a field that drifts.
 */
using UnityEngine;

public class EnvNoise
{
    public float scale;
    float xOrigin;
    float yOrigin;
    public float shiftStepSize;
    public int mapWidth = 241;
    public int mapHeight = 241;

    public EnvNoise(float scale, Vector2 origin, float shiftStepSize, int mapWidth, int mapHeight)
    {
        this.scale = scale;
        this.xOrigin = origin.x;
        this.yOrigin = origin.y;
        this.shiftStepSize = shiftStepSize;
        this.mapWidth = mapWidth;
        this.mapHeight = mapHeight;
    }

    public void ShiftField(Vector3 shiftDirection)
    {
        // A 3D direction drives the 2D origin: x moves the noise x origin, z moves the noise y
        // origin, and y is ignored.
        xOrigin -= shiftStepSize * shiftDirection.x;
        yOrigin -= shiftStepSize * shiftDirection.z;
    }

    public float[,] GenerateNoiseMap(bool remap01)
    {
        float[,] noiseMap = new float[mapWidth, mapHeight];
        float yCoord = 0, xCoord = 0;

        for (int y = 0; y < mapHeight; y++)
        {
            for (int x = 0; x < mapWidth; x++)
            {
                yCoord = y * scale;
                xCoord = x * scale;

                // Cell (x, y) samples at the origin plus index times scale; for example, scale
                // 0.01 puts x = 100 one noise unit from the origin. Values come from
                // Mathf.PerlinNoise, roughly 0 to 1.
                float result = Mathf.PerlinNoise(xOrigin + xCoord, yOrigin + yCoord);
                noiseMap[x, y] = result;
            }
        }
        return noiseMap;
    }
}
