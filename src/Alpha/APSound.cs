/*
 * Plays background music and sound effects from AudioClips under Resources, through a single
 * ScriptableObject instance that is loaded from the APSoundSetting asset or created empty. Clips
 * are loaded once by name and cached; AudioSources live on child GameObjects of a persistent
 * APSound root and are reused whenever one is not playing. Background tracks are also recorded by
 * clip name in bgmDict so they can be stopped or faded as music, while effects are not tracked.
 * The BGM and SFX switches are read from PlayerPrefs in OnEnable and written back only by Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace Alpha
{
    public class APSound : ScriptableObject
    {
        private const string settingsAssetName = "APSoundSetting";
        private const string settingsPath = "Resources";
        
        private static APSound instance;

        [System.NonSerialized]
        private Transform _parent;

        [SerializeField, Header("AudioClip Path (Path under Resources)")]
        private string clipPath = "Sounds";

        private bool enableBGM;
        [System.NonSerialized]
        List<AudioSource> players = new List<AudioSource>();
        [System.NonSerialized]
        Dictionary<string, AudioClip> clipDict = new Dictionary<string, AudioClip>();
        [System.NonSerialized]
        Dictionary<string, AudioSource> bgmDict = new Dictionary<string, AudioSource>();

        #region Property
        private Transform Parent
        {
            get
            {
                if (_parent == null)
                {
                    _parent = new GameObject("APSound").transform;
                    // The root survives scene loads, keeping the pooled sources it parents alive
                    // across scenes.
                    GameObject.DontDestroyOnLoad(_parent);
                }

                return _parent;
            }
        }


        public static APSound Instance
        {
            get
            {
                if (instance == null)
                {
                    // Resources.Load looks for an asset named APSoundSetting in any Resources
                    // folder; clipPath and other serialized settings come from that asset when it
                    // exists.
                    instance = Resources.Load(settingsAssetName) as APSound;

                    if (instance == null)
                    {
                        // If not found, create a new instance.
                        instance = CreateInstance<APSound>();
                    }
                }
                return instance;
            }
        }

        public static bool EnableBGM
        {
            get { return Instance._EnableBGM; }
            set { Instance._EnableBGM = value; }
        }

        public static bool EnableSFX
        {
            get { return Instance._EnableSFX; }
            set { Instance._EnableSFX = value; }
        }

        private bool _EnableBGM
        {
            get { return enableBGM; }
            set
            {
                enableBGM = value;
                // Turning music off stops every tracked track with a fade; turning effects off
                // only blocks new effects and leaves playing ones running.
                if (!enableBGM) _StopBGM(true);
            }
        }
        private bool _EnableSFX { get; set; }
        #endregion

        #region Unity Event handler
        private void OnEnable()
        {
            // A missing key counts as 1, so both switches default to on.
            _EnableBGM = PlayerPrefs.GetInt("ALPHA_SOUND_BGM", 1) == 1;
            _EnableSFX = PlayerPrefs.GetInt("ALPHA_SOUND_SFX", 1) == 1;
        }
        #endregion
        #region Static Method
        /// <summary>
        /// 音系統内部维护资源器对需要播放资源,进行load动作
        /// </summary>
        /// <param name="clipNames"></param>
        public static void PrevLoadClip(params string[] clipNames)
        {
            for (int i = 0; i < clipNames.Length; i++)
            {
                // Loading through GetClip fills the cache so later plays of these names need no
                // Resources.Load.
                Instance.GetClip(clipNames[i]);
            }
        }
        public static AudioSource PlayBGM(string clipName, float volume = 1, bool loop = true)
        {
            return Instance._PlayBGM(clipName, volume, loop);
        }

        public static void StopBGM(bool withFade = true)
        {
            Instance._StopBGM(withFade);
        }

        public static void StopBGM(string clipName, bool withFade = true)
        {
            Instance._StopBGM(clipName, withFade);
            // The entry is dropped at once, while a fade started above keeps its own reference to
            // the source until it stops.
            Instance.bgmDict.Remove(clipName);
        }

        public static AudioSource Play(string clipName, float volume = 1, bool loop = false)
        {
            return Instance._PlaySFX(clipName, volume, loop);
        }
        /// <param name="canOverlap">찬 오버랩 할수 없는 경우 이미 재생중인지 검사합니다.</param>
        public static AudioSource Play(string clipName, bool canOverlap, float volume = 1, bool loop = false)
        {
            // With canOverlap false, a clip already sounding on any pooled source, music or
            // effect, makes the call return null without playing.
            if(!canOverlap && Instance._IsPlaying(clipName))
            {
                return null;
            }

            return Play(clipName, volume, loop);
        }
        public static AudioSource Play(float delay, string clipName, bool canOverlap = true, float volume = 1, bool loop = false)
        {
            if(!canOverlap && Instance._IsPlaying(clipName))
            {
                return null;
            }

            return Instance._PlaySFX(clipName, delay, volume, loop);
        }

        public static void Stop (string clipName)
        {
            Instance._Stop(clipName);
        }

        public static void ChangeVolume (string clipName, float volume, bool withFade = true)
        {
            Instance._ChangeVolume(clipName, volume, withFade);
        }

        public static void Save () {
            PlayerPrefs.SetInt("ALPHA_SOUND_BGM", Instance._EnableBGM ? 1 : 0);
            PlayerPrefs.SetInt("ALPHA_SOUND_SFX", Instance._EnableSFX ? 1 : 0);
            PlayerPrefs.Save();
        }
        #endregion

        #region Method
        private AudioSource _PlayBGM(string clipName, float volume, bool loop)
        {
            if (!_EnableBGM) return null; //if sound off

            // A track still playing under this name is stopped, so one source plays each name.
            _StopBGM(clipName, false);
            // The old track was stopped without a fade, so GetPlayer may hand back that same
            // source for the new track.
            var player = _Play(clipName, volume, loop);
            bgmDict[clipName] = player;
            return player;
        }

        private void _StopBGM(bool withFade)
        {
            List<string> keyList = new List<string>();
            //순차 삭제 체크
            foreach (var item in bgmDict.Keys)
            {
                _StopBGM(item, withFade);
                keyList.Add(item);
            }

            // Keys are removed after the foreach ends because removing from a Dictionary while
            // enumerating its keys throws InvalidOperationException.
            for (int i = 0; i < keyList.Count; i++)
            {
                bgmDict.Remove(keyList[i]);
            }
        }

        private void _StopBGM(string clipName, bool withFade)
        {
            if (bgmDict.ContainsKey(clipName))
            {
                var player = bgmDict[clipName];

                if (withFade)
                {
                    // The volume tweens to zero over 0.3 seconds before Stop; the source keeps
                    // that zero volume, and _Play sets volume again whenever it is reused.
                    DOTween.To(() => player.volume, x => player.volume = x, 0, 0.3f).OnComplete(() =>
                    {
                        player.Stop();
                    });
                }
                else
                {
                    player.Stop();
                }
            }
        }

        private AudioSource _PlaySFX(string clipName, float volume, bool loop)
        {
            if (!_EnableSFX) return null; //if sfx off


            return _Play(clipName, volume, loop);
        }

        private AudioSource _PlaySFX(string clipName, float delay, float volume, bool loop)
        {
            if (!_EnableSFX) return null; //if sfx off
            

            return _Play(clipName, delay, volume, loop);
        }


        //clip설정 및 재생
        private AudioSource _Play(string clipName, float volume, bool loop)
        {
            var player = GetPlayer();
            player.clip = GetClip(clipName);
            // Volume and loop are set on every play because the source may come from the pool with
            // values left by a previous clip or fade.
            player.volume = volume;
            player.loop = loop;

            player.Play();

            return player;
        }

        //clip설정 및 재생
        private AudioSource _Play(string clipName, float delay, float volume, bool loop)
        {
            AudioSource player = GetPlayer();
            player.clip = GetClip(clipName);
            player.volume = volume;
            player.loop = loop;

            player.PlayDelayed(delay);
            return player;
        }

        private void _Stop(string clipName)
        {
            for(int i = 0; i < players.Count; i++)
            {
                // Sources are matched by the loaded AudioClip's name, which is the asset name, and
                // every matching source is stopped, music included.
                if(players[i].clip != null && players[i].clip.name == clipName)
                {
                    players[i].Stop();
                }
            }
        }

        private void _ChangeVolume(string clipName, float volume, bool withFade)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].clip != null && players[i].clip.name == clipName)
                {
                    var player = players[i];
                    if (withFade)
                    {
                        // With a fade the volume moves to the target over 0.3 seconds; without one
                        // it changes at once.
                        DOTween.To(() => player.volume, x => player.volume = x, volume, 0.3f);
                    }
                    else
                    {
                        players[i].volume = volume;
                    }
                }
            }
        }

        private AudioClip GetClip(string clipName)
        {

            AudioClip clip = null;

            if (!clipDict.ContainsKey(clipName))
            {
                // A name with no matching clip caches null, so later calls return null without
                // loading again and the source plays nothing.
                clip = Resources.Load(clipPath + "/" + clipName, typeof(AudioClip)) as AudioClip;
                clipDict.Add(clipName, clip);
            }
            else
            {
                clip = clipDict[clipName];
            }

            return clip;
        }
        private AudioSource GetPlayer()
        {
            AudioSource audio = null;

            for (int i = 0; i < players.Count; i++)
            {
                // A source counts as free only when isPlaying is false; when none is free a new
                // one is created, so the pool grows to the greatest number of sounds playing at
                // once.
                if (players[i].isPlaying) continue;

                audio = players[i];
                break;
            }

            if (audio == null)
            {
                GameObject sObj = new GameObject("Player");
                GameObject.DontDestroyOnLoad(sObj);
                sObj.transform.parent = Parent;
                audio = sObj.AddComponent<AudioSource>();
                players.Add(audio);
            }

            return audio;
        }

        private bool _IsPlaying(string clipName)
        {
            for(int i = 0; i < players.Count;i++)
            {
                // Clips are compared by reference against the cached clip, which GetClip loads if
                // not yet cached.
                if(players[i].isPlaying && players[i].clip == GetClip(clipName))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }

}
