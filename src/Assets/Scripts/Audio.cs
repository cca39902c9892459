/*
 * Plays background music and sound effects through one persistent GameObject. Initialise creates
 * that object on first use, with this component, a looping music AudioSource and an effect
 * AudioSource, and fills static clip tables through Loader.LoadAudio. The music and effect on/off
 * flags are saved through PlayerPrefsCrypt and applied by coroutines that fade volume, and
 * optionally pitch, over several frames. Most public methods call Initialise first, so callers
 * need no setup step. Coroutines are started and stopped by name on the shared component, so those
 * strings must match the method names exactly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Audio : MonoBehaviour
{
    /// <summary>
    /// Target level that TurnUpMusic fades to, and the divisor that turns volume into pitch when
    /// pitch follows volume.
    /// </summary>
    private const float BASE_BGM_VOLUME = 0.50f;
    private const float BASE_EFFECT_VOLUME = 0.70f;
    /// <summary>
    /// Volume change per second. At 3, music fades from 0 to 0.5 in about 0.17 s and effects from 0
    /// to 0.7 in about 0.23 s.
    /// </summary>
    private const float VOLUME_TUNE_SPEED = 3;

    /// <summary>
    /// These are static so every caller shares one instance; a non-null _audio is what Initialise
    /// treats as already set up.
    /// </summary>
    private static GameObject _audioObject = null;
    private static Audio _audio = null;
    private static bool _isTurnUpMusic = false;
    private static bool _isTurnUpEffect = false;
    /// <summary>
    /// Entries are added only in Create. Looking up an enum value that Create did not add throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<AUDIO_MUSIC, AudioClip> _musicClips = new Dictionary<AUDIO_MUSIC, AudioClip>();
    private static Dictionary<AUDIO_EFFECT, AudioClip> _effectClips = new Dictionary<AUDIO_EFFECT, AudioClip>();
    private static AudioSource _music = null;
    private static AudioSource _effect = null;
    private static bool _isProgressPitch = false;        // 사운드 볼륨에 비례하여 피치값 조절 여부.

    //////////////////////////////////////////////////////////////////////
    #region 외부 함수
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 사운드 객체와 뮤직, 이펙트 AudioSource를 생성한다.
    /// </summary>
    public static void Initialise()
    {
        if (_audio) { return; }

        // This branch reuses an Audio component already on the surviving object, without calling
        // Create, so the existing sources and clip tables are kept. Create uses Dictionary.Add,
        // which throws on a duplicate key, so it can succeed only once while the static tables
        // hold entries.
        if (_audioObject)
        {
            _audio = _audioObject.GetComponent<Audio>();
            if (!_audio)
            {
                _audio = _audioObject.AddComponent<Audio>();
                _audio.Create();
            }
        }
        else
        {
            _audioObject = new GameObject("audio");
            _audio = _audioObject.AddComponent<Audio>();
            _audio.Create();
            // Keeps the object and its AudioSources alive across scene loads, so the static
            // references stay valid.
            Object.DontDestroyOnLoad(_audioObject);
        }

        // A stored 0 means off; any other value, including the default 1 for a missing key, means
        // on.
        _isTurnUpMusic = (PlayerPrefsCrypt.GetInt("system_music", 1) == 0) ? false : true;
        _isTurnUpEffect = (PlayerPrefsCrypt.GetInt("system_effect", 1) == 0) ? false : true;

        // Music starts at volume 0 in Create, so a saved "on" setting fades it up here. The nested
        // Initialise calls return at once because _audio is already set.
        TurnMusic(_isTurnUpMusic);
        TurnEffect(_isTurnUpEffect);
    }

    /// <summary>
    /// 음악을 튼다.
    /// </summary>
    public static void TurnMusic(bool isUp)
    {
        Initialise();

        // Both fades are stopped first so that only one ramp changes the volume each frame;
        // otherwise an up and a down fade would work against each other.
        _audio.StopCoroutine("TurnUpMusic");
        _audio.StopCoroutine("TurnDownMusic");

        if (isUp)
        {
            _audio.StartCoroutine("TurnUpMusic");
        }
        else if (!isUp)
        {
            _audio.StartCoroutine("TurnDownMusic");
        }
        // The flag and the saved setting change immediately, before the fade finishes.
        _isTurnUpMusic = isUp;
        PlayerPrefsCrypt.SetInt("system_music", (isUp) ? 1 : 0);
    }

    /// <summary>
    /// 음악을 바꾼다.
    /// </summary>
    public static void ChangeMusic(AUDIO_MUSIC music)
    {
        Initialise();
        // A new request cancels a clip change that is still in progress.
        _audio.StopCoroutine("ChangeMusicClip");
        // If the requested clip is already loaded, the track is not restarted; only the current
        // on/off fade is applied again.
        if (_musicClips[music] == _music.clip) { TurnMusic(_isTurnUpMusic); return; }
        
        _audio.StartCoroutine("ChangeMusicClip", music);
    }

    /// <summary>
    /// 음악을 멈춘다.
    /// </summary>
    public static void PauseMusic(bool isPause)
    {
        // Mute leaves volume, fades and saved settings unchanged, so unmuting resumes at the
        // current fade level. There is no Initialise call here, so _music must already exist.
        _music.mute = isPause;
    }

    /// <summary>
    /// 이펙트를 튼다.
    /// </summary>
    public static void TurnEffect(bool isUp)
    {
        Initialise();

        _audio.StopCoroutine("TurnUpEffect");
        _audio.StopCoroutine("TurnDownEffect");

        if (isUp)
        {
            _audio.StartCoroutine("TurnUpEffect");
        }
        else if (!isUp)
        {
            _audio.StartCoroutine("TurnDownEffect");
        }
        _isTurnUpEffect = isUp;
        PlayerPrefsCrypt.SetInt("system_effect", (isUp) ? 1 : 0);
    }

    /// <summary>
    /// 이펙트를 재생.
    /// </summary>
    public static void PlayEffect(AUDIO_EFFECT effect)
    {
        Initialise();

        if (!_isTurnUpEffect) { return; }       // 이펙트가 set 되어있는지 체크.
        if (effect == AUDIO_EFFECT.None) { return; }

        // PlayOneShot's volume scales the source volume, so when effects are fully up the result
        // is 0.7 × 0.7.
        _effect.PlayOneShot(_effectClips[effect], BASE_EFFECT_VOLUME);
    }

    /// <summary>
    /// 이펙트를 멈춘다.
    /// </summary>
    public static void StopEffect()
    {
        Initialise();
        _effect.Stop();
    }

    /// <summary>
    /// 음악재생 여부.
    /// </summary>
    public static bool IsTurnUpMusic { get { return _isTurnUpMusic; } }

    /// <summary>
    /// 이펙트재생 여부.
    /// </summary>
    public static bool IsTurnUpEffect { get { return _isTurnUpEffect; } }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    #region 내부 함수
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Audio 생성.
    /// </summary>
    private void Create()
    {
        // MUSIC AudioSource 생성
        _music = gameObject.AddComponent<AudioSource>();
        // Music starts silent and without a clip. A clip is assigned and played only in
        // ChangeMusicClip.
        _music.volume = 0;
        _music.loop = true;

        // MUSIC 파일 생성
        _musicClips.Add(AUDIO_MUSIC.Main, Loader.LoadAudio("bgm_main"));
        _musicClips.Add(AUDIO_MUSIC.Battle, Loader.LoadAudio("bgm_battle"));
        _musicClips.Add(AUDIO_MUSIC.Ready, Loader.LoadAudio("bgm_ready"));

        // EFFECT AudioSource 생성.
        _effect = gameObject.AddComponent<AudioSource>();
        // Unlike music, effects start at their full base volume.
        _effect.volume = BASE_EFFECT_VOLUME;

        // EFFECT 파일 생성
        _effectClips.Add(AUDIO_EFFECT.Click, Loader.LoadAudio("effect_click"));
        _effectClips.Add(AUDIO_EFFECT.Back, Loader.LoadAudio("effect_back"));

        // Every effect passed to PlayEffect needs an entry here; only None is filtered out before
        // the lookup.
        _effectClips.Add(AUDIO_EFFECT.SpellLink, Loader.LoadAudio("effect_spelllink"));
        _effectClips.Add(AUDIO_EFFECT.SpellAtack, Loader.LoadAudio("effect_spellattack"));
        _effectClips.Add(AUDIO_EFFECT.SpellFail, Loader.LoadAudio("effect_spellfail"));
        _effectClips.Add(AUDIO_EFFECT.ItemStack, Loader.LoadAudio("effect_itemstack"));
        _effectClips.Add(AUDIO_EFFECT.ItemBomb, Loader.LoadAudio("effect_itembomb"));

        _effectClips.Add(AUDIO_EFFECT.HeartBreak, Loader.LoadAudio("effect_heartbreak"));
        _effectClips.Add(AUDIO_EFFECT.EnemyTouch, Loader.LoadAudio("effect_enemytouch"));
        _effectClips.Add(AUDIO_EFFECT.Incomming, Loader.LoadAudio("effect_incomming"));

        _effectClips.Add(AUDIO_EFFECT.SkillNovice, Loader.LoadAudio("effect_skill_novice"));
        _effectClips.Add(AUDIO_EFFECT.SkillKnight, Loader.LoadAudio("effect_skill_knight"));
        _effectClips.Add(AUDIO_EFFECT.SkillWizard, Loader.LoadAudio("effect_skill_wizard"));
        _effectClips.Add(AUDIO_EFFECT.SkillSorceress, Loader.LoadAudio("effect_skill_sorceress"));
        _effectClips.Add(AUDIO_EFFECT.SkillAlchemist, Loader.LoadAudio("effect_skill_alchemist"));
        _effectClips.Add(AUDIO_EFFECT.SkillLauncher, Loader.LoadAudio("effect_skill_launcher"));
    }

    /// <summary>
    /// 뮤직 볼륨을 서서히 상승.
    /// </summary>
    private IEnumerator TurnUpMusic()
    {
        if (!_isProgressPitch) { _music.pitch = 1; }      // 꺼질 때 0이 된 피치를 되돌린다.
        while (true)
        {
            // At 60 fps, deltaTime is about 0.0167, so each step is about 0.05 and a fade from 0
            // to 0.5 takes about 10 frames.
            _music.volume += Time.deltaTime * VOLUME_TUNE_SPEED;

            if (_isProgressPitch)
            {
                // Pitch rises with volume; for example, volume 0.25 gives pitch 0.5.
                _music.pitch = _music.volume / BASE_BGM_VOLUME;
            }

            // The last step can overshoot, so volume is clamped to the base level and pitch is
            // restored to normal.
            if (_music.volume >= BASE_BGM_VOLUME)
            {
                _music.volume = BASE_BGM_VOLUME;            // 기본 볼륨으로 설정해준다.
                _music.pitch = 1;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 뮤직 볼륨을 서서히 감소.
    /// </summary>
    private IEnumerator TurnDownMusic()
    {
        while (true)
        {
            _music.volume -= Time.deltaTime * VOLUME_TUNE_SPEED;

            if (_isProgressPitch)
            {
                _music.pitch = _music.volume / BASE_BGM_VOLUME;
            }

            if (_music.volume <= 0)
            {
                _music.volume = 0;
                // Pitch is left at 0 here. TurnUpMusic restores it, either up front or through the
                // ratio as volume climbs.
                _music.pitch = 0;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 이펙트 볼륨을 서서히 상승.
    /// </summary>
    private IEnumerator TurnUpEffect()
    {
        // The same fade as TurnUpMusic, for the effect source. PlayEffect already returns early
        // while effects are off, so this mainly restores level and pitch.
        if (!_isProgressPitch) { _effect.pitch = 1; }      // 꺼질 때 0이 된 피치를 되돌린다.
        while (true)
        {
            _effect.volume += Time.deltaTime * VOLUME_TUNE_SPEED;

            if (_isProgressPitch)
            {
                _effect.pitch = _effect.volume / BASE_EFFECT_VOLUME;
            }

            // Clamps any overshoot to 0.7 and resets pitch.
            if (_effect.volume >= BASE_EFFECT_VOLUME)
            {
                _effect.volume = BASE_EFFECT_VOLUME;        // 기본 볼륨으로 설정해준다.
                _effect.pitch = 1;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// 이펙트 볼륨을 서서히 감소.
    /// </summary>
    private IEnumerator TurnDownEffect()
    {
        while (true)
        {
            _effect.volume -= Time.deltaTime * VOLUME_TUNE_SPEED;

            if (_isProgressPitch)
            {
                _effect.pitch = _effect.volume / BASE_EFFECT_VOLUME;
            }

            if (_effect.volume <= 0)
            {
                _effect.volume = 0;
                // Pitch 0 stays until TurnUpEffect runs again.
                _effect.pitch = 0;
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// 뮤직 클립을 변경한다.
    /// </summary>
    private IEnumerator ChangeMusicClip(AUDIO_MUSIC music)
    {
        // Stops any fade-up so it cannot raise the volume during the fade-down.
        StopCoroutine("TurnUpMusic");
        // Waiting on the nested coroutine makes the clip swap happen only after the volume has
        // reached 0.
        yield return StartCoroutine("TurnDownMusic");

        _music.Stop();
        _music.clip = _musicClips[music];
        // The new clip plays from its start, at volume 0 and pitch 0 from the fade-down.
        _music.Play();

        // With music off, the new clip keeps playing silently until TurnMusic(true) fades it up.
        if (_isTurnUpMusic)
        {
            StartCoroutine("TurnUpMusic");
        }
    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////
}
