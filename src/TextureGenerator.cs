using UnityEngine;

public static class TextureGenerator
{
    /// <summary>
    /// One pixel per cell, coloured by the gradient at the field's value less the falloff.
    /// </summary>
    public static Texture2D TextureFromHeightMap(float[,] heightMap, Gradient gradient, float[,] falloffMap)
    {
        int width = heightMap.GetLength(0);
        int height = heightMap.GetLength(1);
        Color[] colourMap = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                colourMap[y * width + x] = gradient.Evaluate(Mathf.Clamp01(heightMap[x, y] - falloffMap[x, y]));
            }
        }

        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(colourMap);
        texture.Apply();
        return texture;
    }
}
