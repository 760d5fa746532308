/*
 * Builds the whole example scene in code and returns the components that the host loop reads. Each
 * scene component comes from Add, which puts it on its own GameObject, created inactive and
 * recorded in the scene list, so no Awake runs while its references are still being filled in. The
 * last loop of Build activates that list in creation order, waking the components; Start and
 * Update wait for the first Engine.Step. Other objects, such as the agent, smoke, ring, data
 * overlay and wind arrows, are made with new GameObject, switched off and kept out of the list, so
 * Build never activates them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the Unity scene would hold, built in code: every object on an inactive GameObject, its
/// fields set as an Inspector would, the UI events wired, then all activated, the SceneManager
/// first. Art is a blank placeholder.
/// </summary>
public class ExampleScene
{
    /// <summary>
    /// Public so the host can read the running forest, network and city once Build returns.
    /// </summary>
    public SceneManager sceneManager;
    public TerrainGenerator terrain;
    public EnvDataGenerator temperature;
    public EnvDataGenerator humidity;
    public EnvDataGenerator overcast;
    public Wind wind;
    public EnvDataManager envDataManager;
    public CityGenerator city;
    public AgentManager agents;
    public ForestDataGenerator forest;
    public CreateNetwork network;
    public Slider slider;
    public GetSliderValue sliderLabel;

    readonly List<GameObject> scene = new List<GameObject>();

    public static ExampleScene Build()
    {
        ExampleScene s = new ExampleScene();
        // The terrain renderer, the forest and the network share this material; the data overlay
        // gets a material of its own.
        Material placeholder = new Material();

        // SceneManager's Awake sets SceneManager.Instance, and this object is first in the list,
        // so Instance is set before any later component wakes.
        s.sceneManager = s.Add<SceneManager>("Scene Manager");
        s.sceneManager.neighbourCount = 2;
        s.sceneManager.communication = SceneManager.Communication.Broadcasting;
        s.sceneManager.fireSize = 20;

        GameObject terrainMesh = s.Object("Terrain");
        terrainMesh.layer = 8;
        terrainMesh.transform.localScale = Vector3.one * 5;
        // TerrainGenerator's Awake fetches this MeshFilter and MeshCollider by GetComponent to
        // store its mesh in them, so both must exist before activation.
        terrainMesh.AddComponent<MeshFilter>();
        terrainMesh.AddComponent<MeshRenderer>().material = placeholder;
        terrainMesh.AddComponent<MeshCollider>();
        s.terrain = s.Add<TerrainGenerator>("Terrain Generator");
        s.terrain.terrainMesh = terrainMesh;
        s.terrain.noiseScale = 0.02f;
        s.terrain.heightMultiplier = 22;

        s.wind = s.Add<Wind>("Wind");
        s.wind.mainWindCurrentDir = new Vector3(0, 0, 1);
        s.wind.windContainer = new GameObject("Wind Arrows");
        s.wind.windContainer.SetActive(false);
        // Field copies terrain and wind into each generator at the moment it is called, so these
        // calls must follow the creation of both or they would store null.
        s.temperature = s.Field("Temperature", 0.015f, new Vector2(100, 100), new Color(0, 0, 1), new Color(1, 0, 0));
        s.humidity = s.Field("Humidity", 0.02f, new Vector2(300, 50), new Color(1, 1, 0), new Color(0, 0.5f, 1));
        s.overcast = s.Field("Overcast", 0.025f, new Vector2(50, 400), new Color(1, 1, 1), new Color(0.3f, 0.3f, 0.3f));

        EnvDataManager edm = s.envDataManager = s.Add<EnvDataManager>("Env Data Manager");
        edm.TG = s.terrain;
        edm.temperature = s.temperature;
        edm.humidity = s.humidity;
        edm.overcast = s.overcast;
        edm.wind = s.wind;
        edm.updateUI = true;
        edm.dataMesh_1 = new GameObject("Data Overlay");
        edm.dataMesh_1.AddComponent<MeshRenderer>().material = new Material();
        edm.dataMesh_1.SetActive(false);
        edm.temperatureToggle = s.Add<Toggle>("Temperature Toggle");
        edm.humidityToggle = s.Add<Toggle>("Humidity Toggle");
        edm.overcastToggle = s.Add<Toggle>("Overcast Toggle");
        edm.windToggle = s.Add<Toggle>("Wind Toggle");
        edm.networkToggle = s.Add<Toggle>("Network Toggle");
        edm.infoTagToggle = s.Add<Toggle>("Info Tag Toggle");
        edm.influenceRegionToggle = s.Add<Toggle>("Influence Region Toggle");
        // Each listener drops the bool it is passed and calls the matching EnvDataManager method
        // with no argument.
        edm.temperatureToggle.onValueChanged.AddListener(on => edm.SetTemperatureActive());
        edm.humidityToggle.onValueChanged.AddListener(on => edm.SetHumidityActive());
        edm.overcastToggle.onValueChanged.AddListener(on => edm.SetOvercastActive());
        edm.windToggle.onValueChanged.AddListener(on => edm.SetWindActive());

        s.city = s.Add<CityGenerator>("City");
        s.city.currentCityLocation = new Vector3(200, 5, -150);
        s.city.checkLayers = 50;

        // AgentManager's Awake clones this inactive object agentCount times; with the 8 and 400
        // set below, eight agents land at x and z offsets between -400 and 400 from the manager.
        GameObject agentPrefab = new GameObject("Agent");
        agentPrefab.SetActive(false);
        agentPrefab.AddComponent<Node>();
        s.agents = s.Add<AgentManager>("Agent Manager");
        s.agents.agentPrefab = agentPrefab;
        s.agents.agentCount = 8;
        s.agents.spawnRange = 400;

        GameObject smoke = new GameObject("Smoke");
        smoke.SetActive(false);
        smoke.AddComponent<Disappear>();
        GameObject forestParent = s.Object("Forest Parent");
        s.forest = s.Add<ForestDataGenerator>("Forest");
        s.forest.transform.parent = forestParent.transform;
        s.forest.AM = s.agents;
        s.forest.EDM = edm;
        s.forest.CG = s.city;
        s.forest.smokeEffect = smoke;
        s.forest.mesh = new Mesh();
        s.forest.mat = placeholder;
        // EnvDataManager takes the parent GameObject, while the city and SceneManager take the
        // ForestDataGenerator component itself.
        edm.forest = forestParent;
        s.city.forest = s.forest;
        s.sceneManager.forest = s.forest;

        GameObject ring = new GameObject("Ring");
        ring.SetActive(false);
        ring.AddComponent<MeshRenderer>();
        s.network = s.Add<CreateNetwork>("Network");
        s.network.AM = s.agents;
        s.network.mat = placeholder;
        s.network.ring = ring;
        s.network.objectContainer = s.Object("Network Objects");
        s.network.distanceThreshold = 1000;
        // On the first Engine.Step, SceneManager's Start plants the forest through its forest
        // reference and then calls InitilizingNetwork on this one.
        s.sceneManager.network = s.network;
        // Unlike the four listeners above, this one uses the bool, showing or hiding the network
        // objects directly.
        edm.networkToggle.onValueChanged.AddListener(on => s.network.objectContainer.SetActive(on));

        s.slider = s.Add<Slider>("Slider");
        s.slider.value = 1;
        s.sliderLabel = s.Add<GetSliderValue>("Slider Label");
        s.sliderLabel.gameObject.AddComponent<TMP_Text>();
        s.sliderLabel.additionalText = "Fire spread speed: ";
        s.sliderLabel.slider = s.slider;
        // The new value is dropped; the label holds the slider itself through the reference set
        // above.
        s.slider.onValueChanged.AddListener(value => s.sliderLabel.UpdateValue());

        foreach (GameObject go in s.scene)
        {
            go.SetActive(true);
        }
        return s;
    }

    GameObject Object(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        scene.Add(go);
        return go;
    }

    T Add<T>(string name) where T : Component, new()
    {
        return Object(name).AddComponent<T>();
    }

    EnvDataGenerator Field(string name, float scale, Vector2 startingPosition, Color low, Color high)
    {
        // All three fields share this shiftStepSize and have update turned on; only scale,
        // starting position and colours differ between them.
        EnvDataGenerator field = Add<EnvDataGenerator>(name);
        field.TG = terrain;
        field.wind = wind;
        field.scale = scale;
        field.shiftStepSize = 0.002f;
        field.startingPosition = startingPosition;
        field.update = true;
        field.gradient = new Gradient();
        // Colour runs from low at 0 to high at 1 under a single opaque alpha key; for temperature,
        // a value of 0.5 gives (0.5, 0, 0.5) in Unity's default blend mode.
        field.gradient.SetKeys(new[] { new GradientColorKey(low, 0), new GradientColorKey(high, 1) }, new[] { new GradientAlphaKey(1, 0) });
        return field;
    }
}
