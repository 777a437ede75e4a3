/*
 * Binds a UISlider to the PlayerPrefs key "options_" plus its tag field, seeding defaults for
 * music, sfx and bloom. Every frame it saves the slider value, and for bloom it also drives the
 * camera's Bloom component.
 */
using UnityEngine;

public class SliderController : MonoBehaviour
{
    public string tag;
    UISlider slider;

    // Use this for initialization
    void Start()
    {
        slider = GetComponent<UISlider>();
        if (!PlayerPrefs.HasKey("options_music"))
        {
            PlayerPrefs.SetFloat("options_music", 1);
        }
        if (!PlayerPrefs.HasKey("options_sfx"))
        {
            PlayerPrefs.SetFloat("options_sfx", 1);
        }
        if (!PlayerPrefs.HasKey("options_bloom"))
        {
            PlayerPrefs.SetFloat("options_bloom", 0.5f);
        }
        // Any other tag with no saved key reads GetFloat's default of 0.
        slider.sliderValue = PlayerPrefs.GetFloat("options_" + tag);
    }

    // Update is called once per frame
    void Update()
    {
        if (tag == "bloom")
        {
            if (Camera.mainCamera != null)
            {
                // A value of exactly 0 turns bloom off. Anything above 0 enables it, with the
                // slider value as the intensity.
                if (slider.sliderValue > 0)
                {
                    Engine.instance.MainCamera.GetComponent<Bloom>().Enabling();
                    Engine.instance.MainCamera.GetComponent<Bloom>().bloomIntensity = slider.sliderValue;
                }
                else
                {
                    Camera.mainCamera.GetComponent<Bloom>().Disabling();
                }
            }
        }
        PlayerPrefs.SetFloat("options_" + tag, slider.sliderValue);
    }
}
