/*
 * A serializable pairing of an AudioClip with a volume that defaults to 1.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SoundFile
{
    public AudioClip CLIP;
    public float Volume = 1;
}
