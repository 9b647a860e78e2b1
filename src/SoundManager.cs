/*
 * Plays background music on one AudioSource and sound effects on two others, picking clips by name
 * from the public arrays and following the sound and effect switches in GameData. Awake stores the
 * first instance in a static field that callers reach through Instance. Start and SetSoundSetting
 * enable or disable the sources to match the switches. The play, stop and fade methods do nothing
 * while their switch is off, but the two ad methods ignore it.
 */
using UnityEngine;
using DG.Tweening;

public class SoundManager : MonoBehaviour
{
    public AudioSource m_bgSound;
    public AudioSource m_fxSound;
    public AudioSource m_fxSound2;

    public AudioClip[] m_bgAudioClips;
    public AudioClip[] m_fxAudioClips;

    public static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // Later instances leave the stored one in place and are not destroyed.
        if(_instance == null)
        {
            _instance = this;
        }
    }

    // Use this for initialization
    void Start ()
    {
        if (!DGSingleton<GameData>.Instance.IsSound)
        {
            m_bgSound.enabled = false;
        }

        if (!DGSingleton<GameData>.Instance.IsEffect)
        {
            m_fxSound.enabled = false;
            m_fxSound2.enabled = false;
        }
    }
	
    /// <summary>
    /// Call after the settings change; turning music back on resumes the current clip only if one
    /// is assigned and not already playing.
    /// </summary>
    public void SetSoundSetting()
    {
        if (!DGSingleton<GameData>.Instance.IsSound)
        {
            m_bgSound.enabled = false;
        }
        else
        {
            m_bgSound.enabled = true;
            if(m_bgSound.clip != null && !m_bgSound.isPlaying)
            {
                m_bgSound.Play();
            }
        }

        if (!DGSingleton<GameData>.Instance.IsEffect)
        {
            m_fxSound.enabled = false;
            m_fxSound2.enabled = false;
        }
        else
        {
            m_fxSound.enabled = true;
            m_fxSound2.enabled = true;
        }
    }

    public void PlayBg(string clipName)
    {
        if (DGSingleton<GameData>.Instance.IsSound)
        {
            // Every clip whose name equals clipName is checked, not just the first.
            for (int i = 0; i < m_bgAudioClips.Length; i++)
            {
                if (m_bgAudioClips[i].name.CompareTo(clipName) == 0)
                {
                    if (m_bgSound != null)
                    {
                        // The same clip is only resumed when stopped, never restarted, so repeated
                        // calls, such as on each screen switch, keep the track running.
                        if (m_bgSound.clip != null && m_bgSound.clip.name.CompareTo(clipName) == 0)
                        {
                            if (!m_bgSound.isPlaying)
                            {
                                m_bgSound.Play();
                            }
                        }
                        else
                        {
                            m_bgSound.clip = m_bgAudioClips[i];
                            m_bgSound.Play();
                        }
                    }
                }
            }
        }
    }

    public void StopBg()
    {
        if(DGSingleton<GameData>.Instance.IsSound && m_bgSound != null)
        {
            m_bgSound.Stop();
        }
    }
    
    /// <summary>
    /// This and PlayBgForAds ignore the sound switch, so they act even when music is off.
    /// </summary>
    public void PauseBgForAds()
    {
        m_bgSound.Pause();
    }

    public void PlayBgForAds()
    {
        m_bgSound.UnPause();
    }

    public void FadeOutBg()
    {
        if(DGSingleton<GameData>.Instance.IsSound && m_bgSound != null)
        {
            // DOTween tweens the source volume to 0 over one second; FadeInBg brings it back to
            // 0.67.
            m_bgSound.DOFade(0f, 1f);
        }
    }

    public void FadeInBg()
    {
        if(DGSingleton<GameData>.Instance.IsSound && m_bgSound != null)
        {
            m_bgSound.DOFade(0.67f, 1f);
        }
    }

    public void PlayFx(string clipName)
    {
        if (DGSingleton<GameData>.Instance.IsEffect)
        {
            for (int i = 0; i < m_fxAudioClips.Length; i++)
            {
                if (m_fxAudioClips[i].name.CompareTo(clipName) == 0)
                {
                    if (m_fxSound != null)
                    {
                        // Assigning and playing cuts off any effect still sounding on this source;
                        // PlayFx2 uses the second source so two effects can overlap.
                        m_fxSound.clip = m_fxAudioClips[i];
                        m_fxSound.Play();
                    }
                }
            }
        }
    }

    public void PlayFx2(string clipName)
    {
        if (DGSingleton<GameData>.Instance.IsEffect)
        {
            for (int i = 0; i < m_fxAudioClips.Length; i++)
            {
                if (m_fxAudioClips[i].name.CompareTo(clipName) == 0)
                {
                    if (m_fxSound2 != null)
                    {
                        m_fxSound2.clip = m_fxAudioClips[i];
                        m_fxSound2.Play();
                    }
                }
            }
        }
    }


}
