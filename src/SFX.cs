using UnityEngine;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// Pooled AudioSource playback; the pitch and vol lists are kept index-aligned with sources, and
/// new entries are only added together in reff.
/// </summary>
public class SFX : MonoBehaviour
{
	
	private Camera cam; 


   public GameObject SoundSourceFileTemplate;



    public static SFX instance;
    public int MaxSourcesAllowed = 10;
    public List<SoundFile> CLIP = new List<SoundFile>();
    internal List<AudioSource> sources = new List<AudioSource>();
    internal List<float> pitch = new List<float>();
    internal List<float> vol = new List<float>();
    private bool ingame = false;
    internal bool soundenabled = true;
    private float delay = 0;

	private Vector3 CENTER = Vector3.zero;



    // Use this for initialization
    void Start()
    {
        instance = this;
    }
	public void InitializeCameraReference()
	{
		cam = Camera.mainCamera;
        ingame = true;
	}
    /// <summary>
    /// Returns the index of the first idle source, grows the pool up to MaxSourcesAllowed, or
    /// returns -1 when every source is busy and the pool is full.
    /// </summary>
    public int reff()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].isPlaying == false)
               return i;
        }

        if (sources.Count >= MaxSourcesAllowed)
            return -1;

        GameObject S1 = Instantiate(SoundSourceFileTemplate) as GameObject;
        AudioSource S1S = S1.AddComponent<AudioSource>();

        sources.Add(S1S);

  	    pitch.Add(1);
        vol.Add(1);


        return sources.Count - 1;
    }
    public bool IsPlaying(string _name)
    {
        for (int i = 0; i < sources.Count; i++)
        {

            // Any source playing a clip with this name counts.
            if (sources[i].clip.name == _name && sources[i].isPlaying)
            {
                return true;
            }
        }

        return false;
    }

    public string GetLoopSong()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].loop && sources[i].isPlaying )
            {
                return sources[i].clip.name;
            }
        }

        return string.Empty;
    }



    public void StopClip(string _name)
    {
        for (int i = 0; i < sources.Count; i++)
        {

            if (sources[i].clip.name == _name)
            {
                StartCoroutine(FadeOut(sources[i]));
            }


        }
    }

	public void FadeClipTo(string _name, float val, bool fast)
	{
		for (int i = 0; i < sources.Count; i++)
		{
			
			if (sources[i].clip.name == _name)
			{
				if (fast)
				{
					// vol holds each source's base volume, so val acts as a multiplier; 0.5 on a
					// base of 0.8 gives 0.4.
					sources[i].volume = val * vol[i];
				}
				else
				{
					StartCoroutine(FadeTo(sources[i], val * vol[i]));
				}
				return;
			}
		}
	}
    public void StopClipLoop()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].isPlaying && sources[i].loop )
            {
                StartCoroutine(FadeOut(sources[i]));
            }
        }
    }




    IEnumerator FadeOut( AudioSource sourc)
    {
        // The rename to "-" comes first, so Update does not raise the volume of a looping source
        // again while it fades.
        sourc.name = "-";

        while (sourc.volume > 0)
        {
            // Steps down 0.01 every 0.01 s, so a volume of 1 takes about 100 steps.
            sourc.volume -= 0.01f;

            yield return new WaitForSeconds(0.01f);
        }
        sourc.Stop();
    }
    IEnumerator FadeTo(AudioSource sourc, float val)
    {
        // The 0.06 tolerance is larger than the 0.05 step, so the loop settles instead of
        // overshooting back and forth around the target.
        while (Mathf.Abs(sourc.volume - val) > 0.06f)
        {
            if (sourc.volume < val)
                sourc.volume += 0.05f;
            else
                sourc.volume -= 0.05f;
            yield return new WaitForSeconds(0.01f);
        }

    }
    void FadeTo2(AudioSource sourc, float val)
    {
        while (sourc.volume != val )
        {
			if (sourc.volume < val)
				sourc.volume += 0.05f;
			else
				sourc.volume -= 0.05f;
        }
        
    }
	public void PlaySound(string clipname, bool loop = false, Vector3 pos = default(Vector3))
	{
	
	    if (CLIP == null || !soundenabled)
			return;

	    for (int i = 0; i < CLIP.Count; i++)
	    {
	
		    if (CLIP[i] != null && CLIP[i].CLIP != null)
		    if (CLIP[i].CLIP.name == clipname)
		    {
				int reflection = reff();
				if (reflection == -1)
					return;
				AudioSource audio1 = sources[reflection];
				
			    // A zero position means non-positional: equal min and max distance of 10000 with
			    // full spread keeps the volume flat.
			    if (pos == Vector3.zero)
			    {
				    audio1.maxDistance = 10000;
				    audio1.minDistance = 10000;
				    audio1.spread = 1;
			    }
                else
			    {
				    audio1.maxDistance = 30;
				    audio1.minDistance = 1;
				    audio1.spread = 0;
			    }
				
				
				audio1.rolloffMode = AudioRolloffMode.Linear;

				audio1.transform.position = pos;

				audio1.clip = CLIP[i].CLIP; 
				audio1.name = audio1.clip.name;
				audio1.loop = loop;
				// Looping clips skip the sfx option; their volume is scaled by the music option in
				// Update.
				if (loop)
				    audio1.volume = CLIP[i].Volume;
				else
				    audio1.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");


                audio1.pitch = Random.Range(0.85f, 1.15f);
                // The base pitch is stored so Update can rescale it by Time.timeScale without
                // losing it.
                pitch[reflection] =  audio1.pitch;
                vol[reflection] = audio1.volume;

				audio1.Play();
			    return;
		    }
	    }


	}

    public void PlaySound2(string clipname, bool loop, Vector3 pos, float _pitch)
    {
        if (CLIP == null || !soundenabled)
            return;

        for (int i = 0; i < CLIP.Count; i++)
        {

            if (CLIP[i] != null && CLIP[i].CLIP != null)
                if (CLIP[i].CLIP.name == clipname)
                {
                    int reflection = reff();
                    if (reflection == -1)
                        return;
                    AudioSource audio1 = sources[reflection];

                    if (pos == Vector3.zero)
                    {
                        audio1.maxDistance = 10000;
                        audio1.minDistance = 10000;
                        audio1.spread = 1;
                    }
                    else
                    {
                        audio1.maxDistance = 30;
                        audio1.minDistance = 1;
                        audio1.spread = 0;
                    }


                    audio1.rolloffMode = AudioRolloffMode.Linear;

                    audio1.transform.position = pos;

                    audio1.clip = CLIP[i].CLIP;
                    audio1.name = audio1.clip.name;
                    audio1.loop = loop;
                    if (loop)
                        audio1.volume = CLIP[i].Volume;
                    else
                        audio1.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");


                    audio1.pitch = _pitch;
                    pitch[reflection] = audio1.pitch;
                    vol[reflection] = audio1.volume;

                    audio1.Play();
                    return;
                }
        }


    }

    void Update()
    {

        for (int i = 0; i < sources.Count; i++)
        {
            // Scaling pitch by timeScale makes sounds slow down in slow motion and, at a timeScale
            // of 0, go silent in pitch.
            sources[i].pitch = pitch[i] * Time.timeScale;

        }
		
        if (delay < Time.time )
        {
			// The raycast and music volume work run at most four times per second.
			delay = Time.time + 0.25f;

			RaycastHit hit = new RaycastHit();
			
			if (cam != null && Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 500))
			{
				CENTER = hit.point;
				this.transform.position = CENTER;
			}

			
            if (Simulation.instance.menu )
            {
                float music_vol = PlayerPrefs.GetFloat("options_music");
                if (!Simulation.instance.pause)
                {
                    for (int i = 0; i < sources.Count; i++)
                    {
                        // Sources named "-" are fading out or stopped, and are skipped so the fade
                        // is not undone.
                        if (sources[i].loop && sources[i].name != "-")
                        {
							sources[i].volume = vol[i] * (music_vol);
                        }
                    }
                }
            }
            
        }
    }

}
