/*
 * Drives the environment overlay UI. The temperature, humidity and overcast toggles act as a group
 * that shows one generator's map, coloured by its gradient, on the shared dataMesh_1 mesh; the
 * wind toggle shows or hides the wind container. SetTemperatureActive, SetHumidityActive and
 * SetOvercastActive turn the other two data toggles off when theirs is on and make sure the mesh
 * is active. Update redraws the chosen map every frame and hides the mesh when no data toggle is
 * on, and ResetToggles switches every toggle off. Update and ResetToggles do nothing unless
 * updateUI is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnvDataManager : MonoBehaviour
{
    public TerrainGenerator TG;
    public GameObject dataMesh_1;
    public Toggle windToggle;
    public Toggle temperatureToggle;
    public Toggle humidityToggle;
    public Toggle overcastToggle;
    public Toggle infoTagToggle;
    public Toggle networkToggle;
    public Toggle influenceRegionToggle;
    public GameObject forest;

    public EnvDataGenerator temperature;
    public EnvDataGenerator humidity;
    public EnvDataGenerator overcast;
    public Wind wind;

    public bool updateUI;

    void Update()
    {
        if (updateUI)
        {
            // If several data toggles are on at once, temperature wins over humidity and humidity
            // over overcast; the texture is rebuilt every frame, so shifting fields show their
            // current state.
            if (temperatureToggle.isOn)
            {
                DrawDataMap(dataMesh_1,temperature.data.heightMap, temperature.gradient, TG.falloffMap);
            }
            else if(humidityToggle.isOn)
            {
                DrawDataMap(dataMesh_1, humidity.data.heightMap, humidity.gradient, TG.falloffMap);
            }
            else if(overcastToggle.isOn)
            {
                DrawDataMap(dataMesh_1, overcast.data.heightMap, overcast.gradient, TG.falloffMap);
            }
            
            // The mesh is only hidden here; the three data setters are where it is made active
            // again.
            if(!humidityToggle.isOn &&!temperatureToggle.isOn && !overcastToggle.isOn && dataMesh_1.activeSelf)
            {
                dataMesh_1.SetActive(false);
            }
        }
    }

    public void ResetToggles()
    {
        if (updateUI)
        {
            // Only toggles that are currently on are written, each set to off.
            if (windToggle.isOn)
            {
                windToggle.isOn = false;
            }
            if (temperatureToggle.isOn)
            {
                temperatureToggle.isOn = false;
            }

            if (humidityToggle.isOn)
            {
                humidityToggle.isOn = false;
            }
            if (overcastToggle.isOn)
            {
                overcastToggle.isOn = false;
            }

            if (infoTagToggle.isOn)
            {
                infoTagToggle.isOn = false;
            }

            if (networkToggle.isOn)
            {
                networkToggle.isOn = false;
            }
            if (influenceRegionToggle.isOn)
            {
                influenceRegionToggle.isOn = false;
            }
        }
    }

    public void SetTemperatureActive()
    {
        // Does nothing when the temperature toggle is off; hiding the mesh is then left to Update,
        // once all three data toggles are off.
        if (temperatureToggle.isOn)
        {
            if (!dataMesh_1.activeSelf)
            {
                dataMesh_1.SetActive(true);
            }
            if (overcastToggle.isOn)
            {
                overcastToggle.isOn = false;
            }
            if (humidityToggle.isOn)
            {
                humidityToggle.isOn = false;
            }
        }
    }

    public void SetHumidityActive()
    {
        if (humidityToggle.isOn)
        {
            if (!dataMesh_1.activeSelf)
            {
                dataMesh_1.SetActive(true);
            }
            if (overcastToggle.isOn)
            {
                overcastToggle.isOn = false;
            }
            if (temperatureToggle.isOn)
            {
                temperatureToggle.isOn = false;
            }

        }
    }

    public void SetOvercastActive()
    {
        if (overcastToggle.isOn)
        {
            if (!dataMesh_1.activeSelf)
            {
                dataMesh_1.SetActive(true);
            }
            if (temperatureToggle.isOn)
            {
                temperatureToggle.isOn = false;
            }

            if (humidityToggle.isOn)
            {
                humidityToggle.isOn = false;
            }

        }
    }

    public void SetWindActive()
    {
        if (windToggle.isOn)
        {
            wind.windContainer.SetActive(true);

        }
        else
        {
            wind.windContainer.SetActive(false);
        }
    }
    public void DrawDataMap(GameObject dataMesh, float[,] heightMap, Gradient gradient, float[,] fallOffMap)
    {
        // A new texture is built every frame while an overlay is shown, and the previous one is
        // destroyed. The height map and the falloff map must have the same dimensions.
        Texture2D texture = TextureGenerator.TextureFromHeightMap(heightMap, gradient, fallOffMap);
        Destroy(dataMesh.GetComponent<Renderer>().material.mainTexture);
        dataMesh.GetComponent<Renderer>().material.mainTexture = texture;
    }

   
}
