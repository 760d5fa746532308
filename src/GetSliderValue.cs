/*
 * Shows a slider's value, rounded to a whole number and prefixed by fixed text, in the TextMeshPro
 * text on the same object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetSliderValue : MonoBehaviour
{
    public string additionalText;
    public Slider slider;

    // Start is called before the first frame update
    void Start()
    {
        gameObject.GetComponent<TMP_Text>().text = string.Format(additionalText + "{0:0}", slider.value);
    }

    public void UpdateValue()
    {
        gameObject.GetComponent<TMP_Text>().text = string.Format(additionalText + "{0:0}", slider.value);
    }
}
