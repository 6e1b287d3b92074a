/*
 * Fades an AudioObject's volume to zero with iTween, then stops the sound and removes itself. init
 * must set the duration before Start runs; iTween calls UpdateVolume on each step and StopSound at
 * the end by method name.
 */
using System.Collections;
using UnityEngine;

public class SoundFadeOut : MonoBehaviour {

  float fadeOutTime;
  AudioObject audioObject;

  internal void init(float fadeOut){
    fadeOutTime = fadeOut;
  }

  void Start () {
    audioObject = GetComponent<AudioObject>();

    // A zero or unset duration leaves the sound playing and this component idle.
    if(fadeOutTime > 0) {
      Hashtable hash = new Hashtable();
      hash.Add("time", fadeOutTime);
      hash.Add("from", audioObject.volumeItem);
      hash.Add("to", 0);
      hash.Add("onupdate", "UpdateVolume");
      hash.Add("oncomplete", "StopSound");
      iTween.ValueTo(gameObject, hash);
    }
  }

  internal void UpdateVolume(float vol){
    audioObject.volume = vol;
  }
  internal void StopSound(){
    audioObject.Stop();
    iTween.Stop(gameObject);
    Destroy(gameObject.GetComponent<SoundFadeOut>());
  }
}
