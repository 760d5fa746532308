/*
 * Checks the environment fields and falloff maps: a field read at world points against its height
 * map and its drift after engine steps, the falloff map's near-zero centre and near-one edges, and
 * the city spot's value band inside a 100-unit radius with zero beyond it.
 */
using UnityEngine;
using Xunit;

public class EnvironmentTests
{
    [Fact]
    public void AFieldIsReadAtAWorldPointAndDriftsWithTheWind()
    {
        ExampleScene scene = Scene.Build();
        EnvDataGenerator field = scene.temperature;
        Vector3 point = new Vector3(0, 0, -2);

        // The corner at x = -602, z = 602 must read cell [0, 0], and a point beside the origin
        // must read the centre cell [121, 121].
        Assert.Equal(field.data.heightMap[0, 0], field.GetDataAtLocation(new Vector3(-602, 0, 602)));
        Assert.Equal(field.data.heightMap[121, 121], field.GetDataAtLocation(new Vector3(1, 0, -1)));
        float before = field.GetDataAtLocation(point);
        for (int frame = 0; frame < 15; frame++)
        {
            Engine.Step(0.1f);
        }

        // 15 shifts of 0.002 move the noise two cells of 0.015, about 10 units downwind.
        Assert.Equal(before, field.GetDataAtLocation(point + scene.wind.mainWindCurrentDir * 10), 3);
        // The same point must now read a different value to three decimals, so the field itself
        // has moved.
        Assert.NotEqual(before, field.GetDataAtLocation(point), 3);
    }

    [Fact]
    public void TheFalloffIsZeroAtTheCentreAndNearOneAtTheEdge()
    {
        float[,] map = FalloffGenerator.GenerateFallofMap(243);

        Assert.True(map[121, 121] < 0.001f);
        Assert.True(map[0, 121] > 0.99f);
        Assert.True(map[121, 242] > 0.99f);
    }

    [Fact]
    public void TheCitySpotIsSetOnlyWithin100OfTheCity()
    {
        Vector2 city = new Vector2(800, 800);
        float[,] map = FalloffGenerator.GenerateRandomSpotForCity(100, city);

        for (int i = 0; i < 100; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                // Cell (i, j) stands at i * 1638 / 99, so indices 0 to 99 span 0 to 1638 units.
                // For example, cell (48, 48) lies near (794, 794), about 8 units from the city.
                float distance = Vector2.Distance(new Vector2(i * 1638f / 99, j * 1638f / 99), city);
                // Cells between 99 and 101 units away are left unchecked, so either outcome passes
                // at the rim.
                if (distance < 99)
                {
                    Assert.InRange(map[i, j], 0.25f, 0.5f);
                }
                else if (distance > 101)
                {
                    Assert.Equal(0, map[i, j]);
                }
            }
        }
    }
}
