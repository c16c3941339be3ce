/*
 * Plays clips through a fixed pool of AudioSources on this object. Clips from sounds are looked up
 * by upper-cased name; each play call moves a source from the queue to activeList, and Update
 * moves back every active source that is no longer playing, so stopping or fading a source frees
 * it on the next frame. Unmanaged sources are kept in their own dictionary, outside activeList, so
 * they are not reclaimed until ReleaseUnmanaged. When the queue is empty, a play call logs the
 * playing clips and plays nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AndroidMediaBackgroundAudioPlayer
{
	
}

public class SoundMgr : MonoBehaviour {
	
	/// <summary>
	/// Packs the fade arguments because a coroutine started by name takes a single argument.
	/// </summary>
	private struct SFadeDown {
		public AudioSource audioS;
		public float fadeWait;
		public float fadeDownTime;
		public float volume;
	}
	
	public static SoundMgr FindMgr() {
		return FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
	}
	
	public AudioClip[] sounds;

	/// <summary>
	/// Pool size: managed and unmanaged sounds together play at most nine at a time.
	/// </summary>
	const int cMaxSources = 9;
	Queue<AudioSource> audioQ;
	List<AudioSource> activeList;
	List<AudioSource> delList;
	Dictionary<string, AudioClip> nameToClipDict;
	Dictionary<AudioClip, AudioSource> unmanagedClipToSourceDict = new Dictionary<AudioClip, AudioSource>();
	int continuousMusicIndex = 0;
	
	// Use this for initialization
	void Awake () {
		audioQ = new Queue<AudioSource>();
		activeList = new List<AudioSource>();
		delList = new List<AudioSource>();
		nameToClipDict = new Dictionary<string, AudioClip>();
		
		for( int i=0; i < cMaxSources; i++ ) {
			AudioSource newAudioS = gameObject.AddComponent<AudioSource>();
			newAudioS.playOnAwake = false;
			newAudioS.Stop();
			
			audioQ.Enqueue( newAudioS );
		}
		
		foreach( AudioClip ac in sounds ) {
			// Keys are upper-cased so lookups ignore case; of two clips whose names match that
			// way, the first is kept.
			if( ac && !nameToClipDict.ContainsKey(ac.name.ToUpper()) ) {
				nameToClipDict.Add( ac.name.ToUpper(), ac );
			}
		}
	}
	
	public void FadeStopSound( string soundName, float timeToEnd ) {
		List<AudioSource> sources = new List<AudioSource>();
		
		foreach( AudioSource src in activeList ) {
			if( string.Compare( src.clip.name, soundName, System.StringComparison.CurrentCultureIgnoreCase ) == 0 ) {
				sources.Add( src );
			}
		}
		
		// Volume drops by 1/timeToEnd per second: with 2 seconds that is 0.5 per second, so full
		// volume reaches zero at the end and quieter sources reach it sooner.
		StartCoroutine( FadeStopRoutine( sources, (1.0f/timeToEnd), timeToEnd ));
	}
	
	public void FadeStopAll( float timeToEnd) {
		List<AudioSource> sources = new List<AudioSource>();
		
		foreach( AudioSource src in activeList ) {
			sources.Add( src );
		}
		
		StartCoroutine( FadeStopRoutine( sources, (1.0f/timeToEnd), timeToEnd ));
	}
	
	public void FadeStopAllExcept( HashSet<string> soundsNotToStop, float timeToEnd ) {
		List<AudioSource> sources = new List<AudioSource>();
		
		foreach( AudioSource src in activeList ) {
			// Unlike the name-based stops, this match is case-sensitive.
			if( !soundsNotToStop.Contains( src.clip.name )) {
				sources.Add( src );
			}
		}
		
		StartCoroutine( FadeStopRoutine( sources, (1.0f/timeToEnd), timeToEnd ));
	}
	
	IEnumerator FadeStopRoutine( List<AudioSource> audioSourceList, float decTime, float timeStart ) {
		bool changed = true;
		
		// Runs until time is up or no listed source is still in activeList, then stops any listed
		// source that is still active.
		while( timeStart > 0 && changed ) {
			changed = false;
			for( int i=0; i < audioSourceList.Count; i++ ) {
				AudioSource audioS = audioSourceList[i];
				
				foreach( AudioSource activeAudioS in activeList ) {
					if( audioS == activeAudioS ) {
						audioS.volume -= ( decTime * Time.deltaTime);
						if( audioS.volume <= 0.0f) {
							audioS.Stop();
						}
						changed = true;
					}
				}
			}
			
			timeStart -= Time.deltaTime;
		    yield return null;
		}
		
		foreach( AudioSource audioS in audioSourceList ) {
			foreach( AudioSource activeAudioS in activeList ) {
				if( audioS == activeAudioS ) {
					audioS.Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// A source stays in activeList after Stop until this runs; removals wait until the loop ends
	/// because changing a list inside its foreach would throw.
	/// </summary>
	void UpdateActiveList() {
		if( activeList.Count > 0 ) {
			foreach( AudioSource audioS in activeList ) {
				if( !audioS.isPlaying ) {
					audioS.Stop();
					audioQ.Enqueue( audioS );
					delList.Add( audioS );
				}
			}
		
			foreach( AudioSource audioS in delList ) {
				activeList.Remove( audioS );
			}
			delList.Clear();
		}
	}
	
    public void PlaySound( string name, bool loop = false, float volume = 1.0f, float pitch = 1.0f ) {
		AudioClip ac = null;
		if( nameToClipDict.TryGetValue(name.ToUpper(), out ac ) ) {
			PlayClip( ac, loop, volume, pitch);
		}
    }

    /// <summary>
    /// Counts any source in activeList with this clip, even one stopped this frame and not yet
    /// reclaimed.
    /// </summary>
    public void PlaySoundOnce( string name, bool loop = false, float volume = 1.0f, float pitch = 1.0f ) {
		AudioClip ac = null;
		if( nameToClipDict.TryGetValue(name.ToUpper(), out ac ) ) {
			foreach( AudioSource audioS in activeList ) {
				if( audioS.clip == ac ) {
					// already playing this sound, so get out;
					return;
				}
			}
			PlayClip( ac, loop, volume, pitch);
		}
    }
    
    public void PlayRandomSound( string[] names, bool loop = false, float volume = 1.0f, float pitch = 1.0f ) {
		AudioClip ac = null;
		string randomName = names[Random.Range(0,names.Length)];
		if( nameToClipDict.TryGetValue(randomName.ToUpper(), out ac ) ) {
			PlayClip( ac, loop, volume, pitch);
		}
    }

	/// <summary>
	/// Returns the clip whether or not a source was free, so the result does not show that it
	/// played.
	/// </summary>
	public AudioClip PlayClip( AudioClip ac, bool loop = false, float volume = 1.0f, float pitch = 1.0f)
	{
		if( audioQ.Count > 0 ) {
			AudioSource audioS = audioQ.Dequeue();
			activeList.Add( audioS );
			audioS.loop = loop;
			audioS.clip = ac;
			audioS.volume = volume;
			audioS.Play();
			audioS.pitch = pitch;
		} else {
			Debug.LogWarning("Ran out of audio sources!");
			foreach( AudioSource ausio in activeList ) {
				Debug.Log("audio <"+ ausio.clip.name + "> playing");
			}
		}
		return ac;
	}

	// useful when server specifies a persistent sound.
	public AudioClip PlayClipOnce( AudioClip ac, bool loop = false, float volume = 1.0f, float pitch = 1.0f)
	{
		// Returns null when an active source already holds the clip; otherwise returns the clip,
		// as PlayClip does.
		foreach( AudioSource audioS in activeList ) {
			if( audioS.clip == ac ) {
				// already playing this sound, so get out;
				return null;
			}
		}

		if( audioQ.Count > 0 ) {
			AudioSource audioS = audioQ.Dequeue();
			activeList.Add( audioS );
			audioS.loop = loop;
			audioS.clip = ac;
			audioS.volume = volume;
			audioS.Play();
			audioS.pitch = pitch;
		}
		return ac;
	}

	/// <summary>
	/// Keeps one clip of acs looping and restarts its fade-down timer: an active clip is kept and
	/// its index remembered; otherwise the clip after the remembered index starts, so with three
	/// clips and index 2 the next is acs[0]. Stopping the named coroutine first cancels the pending
	/// fade.
	/// </summary>
	public void PlayOrResetClipWaitAndFadeDown( AudioClip[] acs, float volume, float pitch, float timeOut, float fadeDown)
	{
		StopCoroutine("SpinFadeDownRoutine");
		
		AudioSource audioS = null;

		// break leaves only the inner loop, so if several of the clips are active, the last one
		// found in activeList is used.
		foreach( AudioSource activeAudio in activeList ) {
			for( int i=0; i < acs.Length; i++ ) {
				AudioClip ac = acs[i];
				if( activeAudio.clip == ac ) {
					continuousMusicIndex = i;
					audioS = activeAudio;
					break;
				}
			}
		}
		
		if( audioS == null ) {
			if( audioQ.Count > 0 ) {
				audioS = audioQ.Dequeue();
				activeList.Add( audioS );
				audioS.loop = true;
				continuousMusicIndex = (continuousMusicIndex + 1) % acs.Length;
				audioS.clip = acs[continuousMusicIndex];
				audioS.volume = volume;
				audioS.pitch = pitch;
				audioS.Play();
			} else {
				Debug.LogWarning("Ran out of audio sources!");
				foreach( AudioSource ausio in activeList ) {
					Debug.Log("audio <"+ ausio.clip.name + "> playing");
				}
				return;
			}
		}

		SFadeDown args;
		args.audioS = audioS;
		args.fadeDownTime = fadeDown;
		args.fadeWait = timeOut;
		args.volume = volume;
		
		StartCoroutine( "SpinFadeDownRoutine", args );
	}
	
	private bool IsActive(AudioSource audioS) {
		foreach( AudioSource activeAS in activeList ) {
			if( audioS == activeAS ) {
				return true;
			}
		}
		return false;
	}
	
	IEnumerator SpinFadeDownRoutine( SFadeDown fadeInfo ) {
		
		
		fadeInfo.audioS.volume = fadeInfo.volume;			
		// Volume goes back to the full value first; with volume 0.8 and fadeDown 2, the rate is
		// 0.4 per second.
		float fadeRate = fadeInfo.volume / fadeInfo.fadeDownTime;
		
		yield return new WaitForSeconds( fadeInfo.fadeWait );
		
		// The source may have been stopped and reclaimed during the wait, and then nothing is
		// faded.
		if( !IsActive( fadeInfo.audioS )) {
			yield break;
		}
		
		do {
			fadeInfo.audioS.volume -= (fadeRate * Time.deltaTime);
			yield return true;
		} while( IsActive( fadeInfo.audioS ) && fadeInfo.audioS.volume > 0 );

		if( IsActive( fadeInfo.audioS )) {
			fadeInfo.audioS.volume = 0.0f;
			fadeInfo.audioS.Stop();
		}
	}
	
	// Called when something wants to play a audio clip for a time, then release the AudioSource back to the pool, so either the user
	// cannot be in control when it stops, or it will stop at the end, etc....
	public AudioClip PlayClipUnmanaged( AudioClip ac, bool loop = false, float volume = 1.0f, float pitch = 1.0f) {
		// Replaying the same clip first returns its old source to the pool, so a clip holds at
		// most one unmanaged source; the stop, fade and query methods, which scan activeList, do
		// not see it.
		if( unmanagedClipToSourceDict.ContainsKey( ac ) ) {
			ReleaseUnmanaged( ac );
		}
		if( audioQ.Count > 0 ) {
			AudioSource audioS = audioQ.Dequeue();
			unmanagedClipToSourceDict[ac] = audioS;
			
			audioS.loop = loop;
			audioS.clip = ac;
			audioS.volume = volume;
			audioS.Play();
			audioS.pitch = pitch;
		} else {
			Debug.LogWarning("Ran out of audio sources!");
			foreach( AudioSource ausio in activeList ) {
				Debug.Log("audio <"+ ausio.clip.name + "> playing");
			}
		}
		return ac;
	}

	/// <summary>
	/// Only the first active source holding the clip gets the new pitch.
	/// </summary>
	public void SetPitch( AudioClip ac, float pitch) {
		foreach( AudioSource audioS in activeList ) {
			if( audioS.clip == ac ) {
				audioS.pitch = pitch; 
	
				return;
			}
		}		
	}
	
	public AudioSource GetSourceFromClip( AudioClip ac ) {
		// The indexer throws KeyNotFoundException for a clip with no unmanaged source;
		// ReleaseUnmanaged does the same.
		return unmanagedClipToSourceDict[ac];
	}
	
	// for any in-use audio that isn't being managed by this sound manager
	public void ReleaseUnmanaged( AudioClip ac ) {
		AudioSource audioS = unmanagedClipToSourceDict[ac];
		
		audioS.Stop();
		audioQ.Enqueue( audioS );
		unmanagedClipToSourceDict.Remove( ac );
	}
	
	public bool SoundPlaying( string name ) {
		foreach( AudioSource audioS in activeList ) {
			if( string.Compare( audioS.clip.name, name, System.StringComparison.CurrentCultureIgnoreCase ) == 0 ) {
				return true;	
			}
		}
		return false;
	}

	public void StopSound( string name ) {
		foreach( AudioSource audioS in activeList ) {
			if( string.Compare( audioS.clip.name, name, System.StringComparison.CurrentCultureIgnoreCase ) == 0 ) {
				// Stop only; Update returns the source to the pool on the next frame.
				audioS.Stop();
			}
		}
	}
	
	public void StopSound( string[] names ) {
		foreach( string name in names ) {
			StopSound(name);
		}
	}

	public void StopClip( AudioClip clip ) {
		foreach( AudioSource audioS in activeList ) {
			if( audioS.clip == clip ) {
				audioS.Stop();	
			}
		}
	}

	// Update is called once per frame
	void Update () {
		UpdateActiveList();
	}
}
