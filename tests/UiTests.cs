/*
 * Drives the scene's toggles and slider through their setters, which call the listeners at once,
 * and checks what responds: the overlay mesh and its texture, the wind display, the network
 * container and the slider label. Frames are stepped only where the response waits for the next
 * update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    [Fact]
    public void TheOverlayShowsOneFieldAtATimeAndHidesWhenAllAreOff()
    {
        ExampleScene scene = Scene.Started();
        EnvDataManager edm = scene.envDataManager;

        edm.temperatureToggle.isOn = true;
        Engine.Step(0.1f);
        Texture2D texture = edm.dataMesh_1.GetComponent<Renderer>().material.mainTexture;
        float[,] map = scene.temperature.data.heightMap;

        Assert.True(edm.dataMesh_1.activeSelf);
        Assert.Equal(243, texture.width);
        // Pixel (100, 140) must be the gradient evaluated at the temperature minus the falloff,
        // clamped to 0 to 1, so the overlay shows the field after the falloff is subtracted.
        Assert.Equal(scene.temperature.gradient.Evaluate(Mathf.Clamp01(map[100, 140] - edm.TG.falloffMap[100, 140])), texture.GetPixel(100, 140));
        Engine.Step(0.1f);
        // The next frame destroys the texture read above, so a texture must be read in the frame
        // that made it.
        Assert.False(texture);
        edm.humidityToggle.isOn = true;
        // Turning humidity on turns temperature off at once, with no frame stepped in between.
        Assert.False(edm.temperatureToggle.isOn);
        edm.humidityToggle.isOn = false;
        Engine.Step(0.1f);
        // With every field off, one frame hides the overlay mesh.
        Assert.False(edm.dataMesh_1.activeSelf);
    }

    [Fact]
    public void TheWindToggleShowsTheWindAndResetTurnsEveryToggleOff()
    {
        ExampleScene scene = Scene.Started();
        EnvDataManager edm = scene.envDataManager;
        Toggle[] toggles = { edm.windToggle, edm.temperatureToggle, edm.humidityToggle, edm.overcastToggle, edm.infoTagToggle, edm.networkToggle, edm.influenceRegionToggle };

        edm.windToggle.isOn = true;
        Assert.True(scene.wind.windContainer.activeSelf);
        edm.windToggle.isOn = false;
        Assert.False(scene.wind.windContainer.activeSelf);
        foreach (Toggle toggle in toggles)
        {
            toggle.isOn = true;
        }
        // ResetToggles must turn every toggle off, and with them the wind and network containers.
        edm.ResetToggles();

        Assert.All(toggles, toggle => Assert.False(toggle.isOn));
        Assert.False(scene.wind.windContainer.activeSelf);
        Assert.False(scene.network.objectContainer.activeSelf);
    }

    [Fact]
    public void TheSliderLabelShowsItsRoundedValue()
    {
        ExampleScene scene = Scene.Started();
        TMP_Text label = scene.sliderLabel.GetComponent<TMP_Text>();

        Assert.Equal("Fire spread speed: 1", label.text);
        scene.slider.value = 2.6f;
        // The slider's listener rewrites the label at once, rounding 2.6 to 3.
        Assert.Equal("Fire spread speed: 3", label.text);
    }
}
