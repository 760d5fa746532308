/*
 * Builds square weight maps: a falloff that stays near zero over the middle and rises towards one
 * at the edges, and a map that marks a round area around a given point.
 */
using UnityEngine;

public static class FalloffGenerator
{
    public static float[,] GenerateFallofMap(int size)
    {
        float[,] map = new float[size, size];
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                float x = i / (float)size * 2.0f - 1;
                float y = j / (float)size * 2.0f - 1;
                // Distance from the centre in the square's own measure, from 0 in the middle to 1
                // at index 0; the last index reaches only 1 - 2/size.
                float value = Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));
                map[i, j] = Evaluate(value);
            }
        }
        return map;
    }

    static float Evaluate(float value)
    {
        float a = 5;
        float b = 2.5f;
        // A steep S-curve on 0 to 1: 0 gives 0, 1 gives 1, and 0.5 gives 0.03125 / (0.03125 +
        // 1.25^5), about 0.01.
        return Mathf.Pow(value, a) / (Mathf.Pow(value, a) + Mathf.Pow(b - b * value, a));
    }

    public static float sigmoid(float x)
    {
        float alpha = -0.1f;
        // Equals 1 / (1 + e^(0.1(x - 100))): about 1 at 0 and 0.5 at 100, falling as x grows.
        return (Mathf.Exp(alpha* (x-100f)) / (1 + Mathf.Exp(alpha * (x - 100f))));
    }
    public static float[,] GenerateRandomSpotForCity(int size, Vector2 cityLocation)
    {
        float[,] map = new float[size, size];
        float minValue = float.MaxValue;
        float maxValue = float.MinValue;
        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                // Grid indices are spread over 0 to 1638 on both axes, the space cityLocation is
                // given in; with size 241, index 120 lands at 819.
                float x = Remap(i, 0, size - 1, 0, 1638);
                float y = Remap(j, 0, size - 1, 0, 1638);
                float distance = Vector2.Distance(new Vector2(x, y), cityLocation);
                if (distance <= 100)
                {
                    x = i / (float)size * 2.0f - 1;
                    y = j / (float)size * 2.0f - 1;
                    // Cells within 100 of the city get values from about 0.5 at the centre down to
                    // 0.25 at the rim; all other cells are 0.
                    map[i, j] = 0.5f * sigmoid(distance);
                    
                    if (map[i, j] < minValue)
                    {
                        minValue = map[i, j];
                    }
                    else if (map[i, j] > maxValue)
                    {
                        maxValue = map[i, j];
                    }
                }
                else 
                {
                    map[i, j] = 0;
                }
            }
        }
        return map;
    }

    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        // Linear rescale; from1 equal to to1 divides by zero.
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
}
