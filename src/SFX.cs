/*
 * Plays named clips through a capped pool of AudioSources, with the base pitch and volume stored
 * for each source at play time. reff finds an idle source or adds one, up to MaxSourcesAllowed.
 * PlaySound and PlaySound2 look up a clip by name in CLIP, set it up as positional or not, and
 * start it. Every frame, Update multiplies each base pitch by Time.timeScale. Every 0.25 s, it
 * moves this object to the camera's forward ray hit and, in the unpaused menu, rescales looping
 * sources by the music option.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class SFX : MonoBehaviour
{
	
	/// <summary>
	/// Set only by InitializeCameraReference; until then, Update skips the camera raycast.
	/// </summary>
	private Camera cam; 


   public GameObject SoundSourceFileTemplate;



    public static SFX instance;
    public int MaxSourcesAllowed = 10;
    public List<SoundFile> CLIP = new List<SoundFile>();
    /// <summary>
    /// The three lists line up: pitch[i] and vol[i] belong to sources[i], and reff appends to all
    /// three together.
    /// </summary>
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
        // SFX.instance stays null until this Start has run.
        instance = this;
    }
	public void InitializeCameraReference()
	{
		cam = Camera.mainCamera;
        ingame = true;
	}
    /// <summary>
    /// Returns the index of the first source that is not playing, reusing it even if it held
    /// another clip. If all are busy, it adds a new source from SoundSourceFileTemplate, or returns
    /// -1 once the pool has MaxSourcesAllowed entries. With the default cap of 10 and ten sources
    /// playing, a new request gets -1 and the sound is dropped.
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

        GameObject sourceObject = Instantiate(SoundSourceFileTemplate) as GameObject;
        AudioSource source = sourceObject.AddComponent<AudioSource>();

        sources.Add(source);

  	    // These placeholder 1s keep pitch and vol as long as sources, since Update reads pitch[i]
  	    // for every source each frame.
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

    /// <summary>
    /// Returns the name of the first source that is both looping and playing.
    /// </summary>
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



    /// <summary>
    /// Fades every source whose last clip has this name, whether it is playing or not.
    /// </summary>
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

	/// <summary>
	/// Only the first source with this clip name changes. The target is relative to the volume
	/// stored at play time, so val 0.5 on a clip started at 0.8 aims for 0.4.
	/// </summary>
	public void FadeClipTo(string _name, float val, bool fast)
	{
		for (int i = 0; i < sources.Count; i++)
		{
			
			if (sources[i].clip.name == _name)
			{
				if (fast)
				{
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
    /// <summary>
    /// Steps by 0.05 every 0.01 s and stops once within 0.06 of the target. Going from 0.2 to 0.8,
    /// it stops after 11 steps at 0.75.
    /// </summary>
    IEnumerator FadeTo(AudioSource sourc, float val)
    {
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
	/// <summary>
	/// Does nothing when sound is off, when no clip in CLIP has this name, or when the pool is
	/// full. Only the first CLIP entry with the name is used.
	/// </summary>
	public void PlaySound(string clipname, bool loop = false, Vector3 pos = default(Vector3))
	{
	
	    if (CLIP == null || !soundenabled)
			return;

	    for (int i = 0; i < CLIP.Count; i++)
	    {
	
		    if (CLIP[i] != null && CLIP[i].CLIP != null)
		    if (CLIP[i].CLIP.name == clipname)
		    {
				int sourceIndex = reff();
				if (sourceIndex == -1)
					return;
				AudioSource source = sources[sourceIndex];
				
			    // A zero pos means non-positional: distances of 10000 keep the volume flat across
			    // the scene. Any other pos gives a positional sound at full volume within 1 unit,
			    // falling linearly to silence at 30.
			    if (pos == Vector3.zero)
			    {
				    source.maxDistance = 10000;
				    source.minDistance = 10000;
				    source.spread = 1;
			    }
                else
			    {
				    source.maxDistance = 30;
				    source.minDistance = 1;
				    source.spread = 0;
			    }
				
				
				source.rolloffMode = AudioRolloffMode.Linear;

				source.transform.position = pos;

				source.clip = CLIP[i].CLIP; 
				source.name = source.clip.name;
				source.loop = loop;
				// Looping clips skip the sfx option; while the main menu is up, Update scales their
				// volume by the music option.
				if (loop)
				    source.volume = CLIP[i].Volume;
				else
				    source.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");


                // The random pitch is stored so that Update can scale it by Time.timeScale without
                // losing the variation.
                source.pitch = Random.Range(0.85f, 1.15f);
                pitch[sourceIndex] =  source.pitch;
                vol[sourceIndex] = source.volume;

				source.Play();
			    return;
		    }
	    }


	}

    /// <summary>
    /// Works like PlaySound, except that the caller chooses the pitch, which is stored and scaled
    /// the same way.
    /// </summary>
    public void PlaySound2(string clipname, bool loop, Vector3 pos, float _pitch)
    {
        if (CLIP == null || !soundenabled)
            return;

        for (int i = 0; i < CLIP.Count; i++)
        {

            if (CLIP[i] != null && CLIP[i].CLIP != null)
                if (CLIP[i].CLIP.name == clipname)
                {
                    int sourceIndex = reff();
                    if (sourceIndex == -1)
                        return;
                    AudioSource source = sources[sourceIndex];

                    if (pos == Vector3.zero)
                    {
                        source.maxDistance = 10000;
                        source.minDistance = 10000;
                        source.spread = 1;
                    }
                    else
                    {
                        source.maxDistance = 30;
                        source.minDistance = 1;
                        source.spread = 0;
                    }


                    source.rolloffMode = AudioRolloffMode.Linear;

                    source.transform.position = pos;

                    source.clip = CLIP[i].CLIP;
                    source.name = source.clip.name;
                    source.loop = loop;
                    if (loop)
                        source.volume = CLIP[i].Volume;
                    else
                        source.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");


                    source.pitch = _pitch;
                    pitch[sourceIndex] = source.pitch;
                    vol[sourceIndex] = source.volume;

                    source.Play();
                    return;
                }
        }


    }

    void Update()
    {

        for (int i = 0; i < sources.Count; i++)
        {
            // This runs every frame, so slow motion also lowers the pitch: a stored pitch of 1.1
            // at timeScale 0.5 plays at 0.55.
            sources[i].pitch = pitch[i] * Time.timeScale;

        }
		
        if (delay < Time.time )
        {
			delay = Time.time + 0.25f;

			RaycastHit hit = new RaycastHit();
			
			// Moves this object to the point the camera looks at, within 500 units. On a miss, it
			// stays where it was.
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
                        if (sources[i].loop && sources[i].name != "-")
                        {
							// Scaling starts from vol[i], the volume stored at play time, so a
							// music option of 0.5 holds a looping clip started at 0.8 at 0.4 each
							// time this runs.
							sources[i].volume = vol[i] * (music_vol);
                        }
                    }
                }
            }
            
        }
    }

}
