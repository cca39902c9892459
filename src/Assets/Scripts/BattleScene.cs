/*
 * Runs the battle screen's interface layer: it builds every on-screen element, turns touches into
 * battle actions and shows battle events. Awake loads the last-played theme, level and character
 * from PlayerPrefsCrypt and initialises the attached BattleLogic. It then builds the UI and queues
 * help pages and the stage label. Each frame, Update routes input by the logic's State and
 * BattleState: intro wait, help pages, ready tap, then spell strokes, buttons and world taps. The
 * public On* methods redraw the UI for battle events and save stage progress and challenge
 * records. Pause and result screens share one sliding panel, whose finishing animation re-enables
 * its buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleScene : MonoBehaviour
{
    /// <summary>
    /// Shared across the scene so other code can reach the current battle through Logic; Awake
    /// assigns it from this GameObject's BattleLogic component.
    /// </summary>
    private static BattleLogic _battleLogic = null;
    public static BattleLogic Logic { get { return _battleLogic; } }
    
    /// <summary>
    /// Theme, level and character come from the last-play keys read in Awake, and ResetUI passes
    /// the same values back into BattleLogic.Init to restart the same stage.
    /// </summary>
    private int _themeNo;
    private int _levelNo;
    private CHARACTER_TYPE _charType;
    
// Stack UI.
    private UIStyledText _stackText;
    /// <summary>
    /// Filled bar showing the stack count. FixedUpdate eases its fill toward _stackFillAmount
    /// rather than jumping to it.
    /// </summary>
    private UIFilledSprite _stackBar;
    private UIImage _stackBarBack;
    
    /// <summary>
    /// Pulsing overlay and invisible button placed over the stack bar. SetStackUI shows them once
    /// the stack is full.
    /// </summary>
    private UIImage _skillActiveImg;
    private UIBoard _skillActiveButton;
    
    /// <summary>
    /// Target fill ratio for the stack bar, set by SetStackUI. For example, 3 of 10 stacks gives
    /// 0.3.
    /// </summary>
    private float _stackFillAmount;
    /// <summary>
    /// True while a spell stroke is in progress, from the press or drag that SpellCaster accepted
    /// until the release that ends it. ControlPlayCast uses it to tell a new stroke from a
    /// continuing one.
    /// </summary>
    private bool _isPlayCast;
    
// Curtain UI.
    private UIImage _curtain;
    /// <summary>
    /// Animated loading indicator that fades together with the curtain when leaving for the main
    /// scene.
    /// </summary>
    private UISprite _loading;
    
// Battle UI.
    private float _introWaitTimer;
    private UIImage _readyImg;
    private UIImage _swarmImg;
    private UIImage _stageFail;
    private UIImage _stageSuccess;
    
    /// <summary>
    /// Ink splash covering the battle view. OnGetInk picks one of its four frames at random.
    /// </summary>
    private UISprite _inkImage;
    
// Life UI.
    private UIPin _lifePin;
    private UIImage _lifeImg;
    private UIStyledText _lifeText;
    
// Heart break UI.
    private UIImage _heartBreakImg;
    
// Party time UI.
    private UIImage _partyTimeProgressBack;
    /// <summary>
    /// Party-time bar. PartyTimeUpdate sets its fill each battle tick as PartyTime / 9, so a
    /// PartyTime of 4.5 shows half full.
    /// </summary>
    private UIFilledSprite _partyTimeProgressBar;
    
// Challenge data.
    private CHALLENGE_DATA _challengeData = new CHALLENGE_DATA();
    
// Stage score UI.
    private UIStyledText _bestScoreText;
    /// <summary>
    /// Score texts shown only on stage number 16 (see SetStageLevUI and OnEnemyKill).
    /// </summary>
    private UIStyledText _nowScoreText;
    
// Stage notice UI.
    private UIPin _noticePin;
    /// <summary>
    /// Countdown to the next notice banner. It starts at zero, so the banner shows on the first
    /// battle tick and then again every 20 seconds.
    /// </summary>
    private float _noticeTimer;
    
// Pause UI.
    private UISprite _pauseButton;
    /// <summary>
    /// Record button that starts a replay recording. It is hidden where Everyplay is unsupported,
    /// and disabled while recording, paused or showing a result.
    /// </summary>
    private UISprite _everyPlayRecButton;
    private UIImage _pauseTitle;
    
    /// <summary>
    /// Sliding panel holding resume, reset and main buttons. It is reused for both the pause menu
    /// and the result screen.
    /// </summary>
    private UIPin _pausePin;
    private UISprite _resumeButton;
    private UISprite _resetButton;
    private UISprite _mainButton;
    
    /// <summary>
    /// Row of option buttons (effects, music, help, replay) and the stage label, shown together
    /// with the pause panel.
    /// </summary>
    private UIPin _optionPin;
    private UISprite _bgmButton;
    private UISprite _effectButton;
    private UISprite _helpButton;
    private UISprite _everyPlayPlayButton;
    
    private UIStyledText _stageNoText;
    
// Stage help UI.
    private struct HELP
    {
        public int Level;
        public int Count;
        public UIImage[] Img;
    }

    private UIPin _helpPin;

    /// <summary>
    /// _helpLevel indexes the current group in _help, and _helpIndex indexes the visible page
    /// within it.
    /// </summary>
    private int _helpLevel;
    private int _helpIndex;
    /// <summary>
    /// Stage index across themes, computed as theme × 16 + level. For example, theme 1 level 2
    /// gives 18. Help and notice choices compare against this value.
    /// </summary>
    private int _themeLevelNo;
    
    /// <summary>
    /// Two help groups: three pages at stage index 0 (Level left at its default of 0) and one page
    /// at stage index 8. CreateUI numbers their images 0 to 3 in this order.
    /// </summary>
    private HELP[] _help = new HELP[]
    {
        new HELP{ Count = 3 },
        new HELP{ Level = 8, Count = 1 },
    };

    /// <summary>
    /// Order matters. Text, Audio and UIManager are set up before anything draws. BattleLogic.Init
    /// runs before CreateUI because CreateUI reads its stack and life counts. CreateUI runs before
    /// CheckHelp, SetStageLevUI and StackTextPool.Init because they use the entities it creates.
    /// </summary>
    private void Awake()
    {
        Text.Initialise();
        Audio.Initialise();
        UIManager.Initialise();
        
        Audio.ChangeMusic(AUDIO_MUSIC.Ready);
        
        _themeNo = PlayerPrefsCrypt.GetInt("stage_lastPlay_theme", 0);
        _levelNo = PlayerPrefsCrypt.GetInt("stage_lastPlay_level", 0);
        
        _charType = (CHARACTER_TYPE) PlayerPrefsCrypt.GetInt("stage_lastPlay_char", 0);
    	
        // Challenge records are kept per theme, under keys ending with the theme number, such as
        // "challenge_play_0" for theme 0.
        _challengeData.Play = PlayerPrefsCrypt.GetInt("challenge_play_" + _themeNo, 0);
        _challengeData.Kill = PlayerPrefsCrypt.GetInt("challenge_kill_" + _themeNo, 0);
	    _challengeData.BestScore = PlayerPrefsCrypt.GetInt("challenge_score_" + _themeNo, 0);
	    _challengeData.BestTime = PlayerPrefsCrypt.GetFloat("challenge_time_" + _themeNo, 0.0f);
    	
        // Must be set before CreateUI and CheckHelp, which both branch on it.
        _themeLevelNo = _themeNo * 16 + _levelNo;
        
        _battleLogic = gameObject.GetComponent<BattleLogic>();
        _battleLogic.Init(_themeNo, _levelNo, _charType, this, Variable.LevelDifficulty);
        
        SceneryManager.Initialise(_themeNo);
        Hero.Initialise(_charType);
        
        CreateUI();
        CheckHelp();
        SetStageLevUI();
        
        // Fetched by the name given in CreateUI, so renaming "battle_left_pin" there breaks this
        // lookup.
        UIPin pin = UIManager.GetEntity("battle_left_pin") as UIPin;
        StackTextPool.Init(pin);
        
        // The Ready prompt is visible from the start. ControlPlayReady hides it when the battle
        // begins.
        _readyImg.SetActive(true);
        
        Variable.IsBattleScene = true;
        
        // The banner is requested only for levels above the first level of a theme.
        if (_levelNo > 0)
        {
            AdmobPlug.Get().RequestBanner();
        }
    }

    /// <summary>
    /// Yielding once moves Preloading to the next frame instead of running it during scene start-up
    /// with Awake.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        Preloading();
    }
    
    /// <summary>
    /// On Normal difficulty only, opens the help group whose Level equals the current stage index.
    /// Stage index 0 opens group 0 at its first page, and stage index 8 opens group 1. On any other
    /// stage the help pin stays hidden, so ControlPlay passes straight from Help to Ready.
    /// </summary>
    private void CheckHelp()
    {
        if (Variable.LevelDifficulty != LEVEL_DIFFICULTY.Normal)
        {
            return;
        }
        
        for (int i = 0; i < _help.Length; i++)
        {
            if ((_themeLevelNo == _help[i].Level) == false)
            {
                continue;
            }
            
            _helpLevel = i;
            _helpIndex = 0;
            
            _help[_helpLevel].Img[_helpIndex].SetActive(true);
            _helpPin.SetActive(true);
            
            break;
        }
    }
    
    /// <summary>
    /// The label takes the first letter of the difficulty name. For example, Normal on a stage with
    /// Theme 1 and No 3 gives "T-1 / L-3N".
    /// </summary>
    private void SetStageLevUI()
    {
        _stageNoText._Text = "T-" + _battleLogic._StageInfo.Theme + " / L-" + _battleLogic._StageInfo.No + Variable.LevelDifficulty.ToString().Substring(0, 1);
        
        // Stage number 16 is the scored stage: it shows the current and best score. Every other
        // stage hides both texts.
        if (_battleLogic._StageInfo.No == 16)
        {
            _nowScoreText.SetActive(true);
            _bestScoreText.SetActive(true);
            _nowScoreText._Text = "Score:0";
            _bestScoreText._Text = "BestScore:" + _challengeData.BestScore;
            _nowScoreText.UpdateEntity(null);
            _bestScoreText.UpdateEntity(null);
        }
        else
        {
            _nowScoreText.SetActive(false);
            _bestScoreText.SetActive(false);
        }
    }
    
    /// <summary>
    /// Loads the item, bomb and ladder prefabs and the particle material, then sets up effects and
    /// enemy spawning, so these exist before the battle needs them.
    /// </summary>
    private void Preloading()
    {
		Loader.LoadPrefab("items/item", true);
		Loader.LoadPrefab("items/bomb", true);
		
		Loader.LoadPrefab("sceneries/ladder", true);
		
        Loader.LoadMaterial("effect", "entities/particle");
        
        EffectManager.Initialise();
        EnemySpwan.Preloading();
    }
    
    /// <summary>
    /// Builds every battle UI entity and stores them in the fields that input and event handlers
    /// use later. Entities are placed under named pins that anchor to screen edges. Several are
    /// hidden here and shown by later events. Needs BattleLogic initialised first, because
    /// SetStackUI and SetLifeUI read its counts.
    /// </summary>
    private void CreateUI()
    {
        UIPin pin;
        
// Curtain pin.
        pin = UIManager.CreateEntity<UIPin>(null, "centre_pin");
        
        // Full-screen white curtain in front of everything (z -10). Its alpha animations fade the
        // screen in and out.
        _curtain = UIManager.CreateEntity<UIImage>(pin, "curtain");
        _curtain._Texture = "white";
        _curtain._Position = new Vector3(0, 0, -10);
        _curtain._Size = new Vector3(640, 1136);
        _curtain._IsScreenBasePosition = true;
        _curtain._IsScreenBaseSize = true;
        _curtain._IsUseAlpha = true;
        
        // Fading out to full white ends by calling LoadMainScene, so playing this animation is
        // what leaves the battle for the main scene.
        UIAnimation fadeOut = UIManager.CreateUIAnimation(_curtain, "fade_out");
        fadeOut.Alpha.AddFrame(0, 0);
        fadeOut.Alpha.AddFrame(1, 1);
        fadeOut._WhenDoneType = UI_WHENDONE_TYPE.CallDelegate;
        fadeOut._DoneDelegate = LoadMainScene;
        
        // Fading in deactivates the curtain when done, so it no longer covers the screen.
        UIAnimation fadeIn = UIManager.CreateUIAnimation(_curtain, "fade_in");
        fadeIn.Alpha.AddFrame(0, 1);
        fadeIn.Alpha.AddFrame(1, 0);
        fadeIn._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;

        // The main-menu path in ControlPause switches to "fade_out" explicitly before playing, so
        // leaving does not depend on which animation is current here.
        _curtain.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
        
// Loading pin.
        UIPin loadingPin = UIManager.CreateEntity<UIPin>(null, "bottom_right_pin");
        loadingPin._Pivot = UI_PIVOT.BottomRight;
        
        _loading = UIManager.CreateEntity<UISprite>(loadingPin, "loading");
        _loading._Texture = "loading";
        _loading._Position = new Vector3(-10, 10, -10.1f);
        _loading._Size = new Vector3(32, 64);
        // Five frames in one row of the loading texture, advanced every 0.025 seconds.
        _loading._SpriteSize = new Vector2(5, 1);
        _loading._FrameInterval = 0.025f;
        _loading._IsUseAlpha = true;
        _loading._IsAnimateSprite = true;
        
        UIAnimation loadOut = UIManager.CreateUIAnimation(_loading, "fade_out");
        loadOut.Alpha.AddFrame(0, 0);
        loadOut.Alpha.AddFrame(1, 1);
        
        UIAnimation loadIn = UIManager.CreateUIAnimation(_loading, "fade_in");
        loadIn.Alpha.AddFrame(0, 1);
        loadIn.Alpha.AddFrame(1, 0);
        loadIn._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
        
        _loading.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
        
// Top pin.
        UIPin topPin = UIManager.CreateEntity<UIPin>(null, "top_pin");
        topPin._Pivot = UI_PIVOT.Top;
        
// Top right pin.
        UIPin rightPin = UIManager.CreateEntity<UIPin>(null, "top_right_pin");
        rightPin._Pivot = UI_PIVOT.TopRight;
        
// Top left pin.
        UIPin leftPin = UIManager.CreateEntity<UIPin>(null, "top_left_pin");
        leftPin._Pivot = UI_PIVOT.TopLeft;
        
// Battle pin.
        UIPin centrePin = UIManager.CreateEntity<UIPin>(null, "battle_pin");
        centrePin._Pivot = UI_PIVOT.Top;
        centrePin._Position.y = -UIVariable._BattleViewHalf;
        centrePin._IsInheritPivot = false;
        centrePin._IsScreenBasePosition = true;
        
// Battle left pin.
        UIPin leftCentrePin = UIManager.CreateEntity<UIPin>(null, "battle_left_pin");
        leftCentrePin._Pivot = UI_PIVOT.BottomLeft;
        leftCentrePin._IsInheritPivot = false;
        leftCentrePin._IsScreenBasePosition = true;
        
        float fullWidth = 640;
        
// Stack.
        _stackBarBack = UIManager.CreateEntity<UIImage>(topPin, "stack_bar_back");
        _stackBarBack._Pivot = UI_PIVOT.Bottom;
        _stackBarBack._Position = new Vector3(0, -UIVariable._BattleViewHeight, 0);
        _stackBarBack._Size = new Vector3(fullWidth, 48);
        _stackBarBack._Texture = "stack_back";
        _stackBarBack._IsUseAlpha = true;
        _stackBarBack._IsAutoUpdate = false;
        _stackBarBack._IsScreenBaseSize = true;
        _stackBarBack._IsScreenBasePosition = true;

        _stackBar = UIManager.CreateEntity<UIFilledSprite>(_stackBarBack, "stack_bar");
        _stackBar._Pivot = UI_PIVOT.Centre;
        _stackBar._Position = new Vector3(-4, -4, -0.1f);
        _stackBar._Size = new Vector3(fullWidth - 15, 33);
        _stackBar._Texture = "stack";
        _stackBar._FillType = UI_FILLED_TYPE.Horizontal;
        _stackBar._IsUseAlpha = true;
        _stackBar._IsFillUp = true;
        _stackBar._IsScreenBaseSize = true;
        _stackBar._IsScreenBasePosition = true;
        // Starts empty. The SetStackUI call below sets the target fill, and FixedUpdate animates
        // toward it.
        _stackBar._FillAmount = 0;
        
        _stackText = UIManager.CreateEntity<UIStyledText>(_stackBarBack, "stack_text");
        _stackText._Pivot = UI_PIVOT.Centre;
        _stackText._Position = new Vector3(0, -8, -0.2f);
        _stackText._Size = Vector2.one * 0.75f;
        _stackText._IsScreenBasePosition = true;

// Skill Active.
        _skillActiveImg = UIManager.CreateEntity<UIImage>(topPin, "button_skillActiveImg");
        _skillActiveImg._Pivot = UI_PIVOT.Bottom;
        _skillActiveImg._Texture = "skill";
        _skillActiveImg._Size = new Vector2(fullWidth, 48);
        _skillActiveImg._Position = new Vector3(0, -UIVariable._BattleViewHeight, -0.3f);
        _skillActiveImg._IsUseAlpha = true;
        _skillActiveImg._IsUseColourAdd = true;
        _skillActiveImg._IsScreenBaseSize = true;
        _skillActiveImg._IsScreenBasePosition = true;
        _skillActiveImg.SetActive(false);
        
        // Colour pulse from 0 up to 1 and back over 1.5 seconds, repeated forever while the image
        // is active.
        UIAnimation stackUp = UIManager.CreateUIAnimation(_skillActiveImg, "active");
        stackUp.Colour.AddFrame(0.00f, 0);
        stackUp.Colour.AddFrame(0.75f, 1);
        stackUp.Colour.AddFrame(1.50f, 0);
        stackUp._WrapMode = UI_WRAP_MODE.Infinite;
        stackUp.Play(UI_PLAYBACK_TYPE.Play);
        
        // Child of the skill image and taller (70 against 48), so the tap area extends past the
        // bar. ControlPlayUI fires the skill when this is released.
        _skillActiveButton = UIManager.CreateEntity<UIBoard>(_skillActiveImg, "button_skillActive");
        _skillActiveButton._Pivot = UI_PIVOT.Centre;
        _skillActiveButton._Size = new Vector2(fullWidth, 70);
        _skillActiveButton._Position = new Vector3(0, 0, -0.1f);
        _skillActiveButton._IsButton = true;
        _skillActiveButton._IsScreenBaseSize = true;
        _skillActiveButton._IsScreenBasePosition = true;
        _skillActiveButton.SetActive(false);
        
        SetStackUI();
        
// Party time progress.
        _partyTimeProgressBack = UIManager.CreateEntity<UIImage>(topPin, "party_progress_back");
        _partyTimeProgressBack._Pivot = UI_PIVOT.Bottom;
        // Sits 40 units above the stack bar and slightly in front (z -0.4). It stays hidden until
        // OnEnemyWave starts a wave.
        _partyTimeProgressBack._Position = new Vector3(0, -UIVariable._BattleViewHeight + 40, -0.4f);
        _partyTimeProgressBack._Size = new Vector3(640, 36);
        _partyTimeProgressBack._Texture = "party_back";
        _partyTimeProgressBack._IsUseAlpha = true;
        _partyTimeProgressBack._IsScreenBasePosition = true;
        _partyTimeProgressBack._IsScreenBaseSize = true;
        _partyTimeProgressBack._IsAutoUpdate = false;
        _partyTimeProgressBack.SetActive(false);

        // Copied from the back image, then moved under it and restyled as a horizontal filled bar
        // that starts full.
        _partyTimeProgressBar = UIManager.CopyEntity<UIFilledSprite>(_partyTimeProgressBack, "party_progress_bar");
        _partyTimeProgressBar.SetParent(_partyTimeProgressBack);
        _partyTimeProgressBar._Pivot = UI_PIVOT.Centre;
        _partyTimeProgressBar._Position = new Vector3(-4, -4, -0.1f);
        _partyTimeProgressBar._Size = new Vector3(628, 25);
        _partyTimeProgressBar._Texture = "party";
        _partyTimeProgressBar._FillType = UI_FILLED_TYPE.Horizontal;
        _partyTimeProgressBar._IsFillUp = true;
        _partyTimeProgressBar._IsAutoUpdate = true;
        _partyTimeProgressBar._IsScreenBaseSize = true;
        _partyTimeProgressBar._FillAmount = 1;

// Score.
        _bestScoreText = UIManager.CreateEntity<UIStyledText>(leftPin, "text_bestScore");
        _bestScoreText._Pivot = UI_PIVOT.BottomLeft;
        _bestScoreText._Position = new Vector3(5, -UIVariable._BattleViewHeight + 45, -0.1f);
        _bestScoreText._Size = new Vector2(0.75f, 0.75f);
        _bestScoreText._Colour = Color.white;
        _bestScoreText._IsScreenBasePosition = true;
        _bestScoreText.SetActive(false);
        
        // Copy of the best-score text moved 30 units higher, so the two lines stack.
        _nowScoreText = UIManager.CopyEntity<UIStyledText>(_bestScoreText, "text_nowScore");
        _nowScoreText._Position = new Vector3(5, -UIVariable._BattleViewHeight + 75, -0.1f);
        _nowScoreText.SetActive(false);
        
// Swarm.
        _swarmImg = UIManager.CreateEntity<UIImage>(topPin, "img_swarm");
        _swarmImg._Size = new Vector3(423, 53);
        _swarmImg._Texture = "swarm";
        _swarmImg._IsUseAlpha = true;
        _swarmImg._IsScreenBasePosition = true;
        _swarmImg.SetActive(false);
        
        // Slides the swarm banner from x 600 through 0 to -600. The speed keyframe drops to 0.05
        // at the midpoint, so the banner lingers in the centre before leaving, then deactivates.
        UIAnimation swarmAnimation = UIManager.CreateUIAnimation(_swarmImg, "ani_swarm");
        swarmAnimation.Position.AddFrame(0.00f, 600, -10);
        swarmAnimation.Position.AddFrame(0.35f, 0, -10);
        swarmAnimation.Position.AddFrame(0.70f, -600, -10);
        swarmAnimation.Speed.AddFrame(0.00f, 1);
        swarmAnimation.Speed.AddFrame(0.35f, 0.05f);
        swarmAnimation.Speed.AddFrame(0.70f, 1);
        swarmAnimation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;

// Ready.
        _readyImg = UIManager.CreateEntity<UIImage>(centrePin, "img_ready");
        _readyImg._Size = new Vector3(567, 147);
        _readyImg._Texture = "ready";
        _readyImg._IsUseAlpha = true;
        _readyImg.SetActive(false);
        
        // Pulses the Ready image between 0.9 and 1.0 scale in a one-second loop. The speed curve
        // slows it around full size.
        UIAnimation readyAnimation = UIManager.CreateUIAnimation(_readyImg, "ani_ready");
        readyAnimation.Scale.AddFrame(0.0f, 0.9f, 0.9f);
        readyAnimation.Scale.AddFrame(0.5f, 1.0f, 1.0f);
        readyAnimation.Scale.AddFrame(1.0f, 0.9f, 0.9f);
        readyAnimation.Speed.AddFrame(0.0f, 1.0f);
        readyAnimation.Speed.AddFrame(0.5f, 0.1f);
        readyAnimation.Speed.AddFrame(1.0f, 1.0f);
        readyAnimation._WrapMode = UI_WRAP_MODE.Infinite;
        readyAnimation.Play(UI_PLAYBACK_TYPE.Play);
        
// Life.
        _lifePin = UIManager.CreateEntity<UIPin>(leftCentrePin, "life_pin");
        _lifePin._Pivot = UI_PIVOT.BottomLeft;
        
        _lifeImg = UIManager.CreateEntity<UIImage>(_lifePin, "img_life");
        _lifeImg._Pivot = UI_PIVOT.BottomLeft;
        _lifeImg._Texture = "heart";
        _lifeImg._Size = new Vector2(123, 77);
        _lifeImg._Position = new Vector3(0, 0, 0.1f);
        _lifeImg._IsUseAlpha = true;
        _lifeImg._IsAutoUpdate = false;
        
        _lifeText = UIManager.CreateEntity<UIStyledText>(_lifePin, "text_life");
        _lifeText._Pivot = UI_PIVOT.BottomLeft;
        _lifeText._Position = new Vector3(66, 18, 0.05f);
        _lifeText._Colour = Color.red;
        // Style colour computed as 203/256 in red with no green or blue.
        _lifeText._StyleColour = new Color(203.0f / 256.0f, 0, 0);
        _lifeText._Text = "0";
        
        SetLifeUI(_battleLogic.TotalLifeCount);
        
// Heart break.
        _heartBreakImg = UIManager.CreateEntity<UIImage>(centrePin, "img_heartbreak");
        _heartBreakImg._Position = new Vector3(0, 0, 0.1f);
        _heartBreakImg._Size = new Vector3(640, UIVariable._BattleViewHeight);
        _heartBreakImg._Texture = "heart_break";
        _heartBreakImg._IsUseAlpha = true;
        _heartBreakImg._Colour = new Color(1, 0, 0, 0.5f);
        _heartBreakImg._IsUseColourAdd = true;
        _heartBreakImg._IsScreenBaseSize = true;
        _heartBreakImg.SetActive(false);

        // Red flash that peaks at half alpha after 0.1 seconds, fades out by 0.5 seconds, then
        // hides itself.
        UIAnimation heartBreakAnimation = UIManager.CreateUIAnimation(_heartBreakImg, "ani_heartbreak");
        heartBreakAnimation.Alpha.AddFrame(0.0f, 0.0f);
        heartBreakAnimation.Alpha.AddFrame(0.1f, 0.5f);
        heartBreakAnimation.Alpha.AddFrame(0.5f, 0.0f);
        heartBreakAnimation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;

// Ink.
        _inkImage = UIManager.CreateEntity<UISprite>(centrePin, "img_ink");
        _inkImage._Position = new Vector3(0, 0, 1);
        _inkImage._Size = new Vector2(640, UIVariable._BattleViewHeight);
        _inkImage._Texture = "ink";
        // Two by two sprite sheet, giving the four ink frames that OnGetInk chooses between.
        _inkImage._SpriteSize = new Vector2(2, 2);
        _inkImage._IsUseAlpha = true;
        _inkImage._IsScreenBaseSize = true;
        _inkImage.SetActive(false);
        
        // Grows from zero to full scale in 0.1 seconds, fades over the next 2.9 seconds, then
        // deactivates.
        UIAnimation inkAnimation = UIManager.CreateUIAnimation(_inkImage, "ani_ink");
        inkAnimation.Scale.AddFrame(0.0f);
        inkAnimation.Scale.AddFrame(0.1f, 1, 1);
        inkAnimation.Alpha.AddFrame(0.1f, 1);
        inkAnimation.Alpha.AddFrame(3.0f, 0);
        inkAnimation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;

// Pause.
        _pauseButton = UIManager.CreateEntity<UISprite>(rightPin, "button_pause");
        _pauseButton._Texture = "battle_menu_small_button";
        _pauseButton._Position = new Vector3(-5, -5);
        _pauseButton._Size = new Vector2(64, 64);
        // The button texture is eight frames in one row. Each button here picks its icon by
        // _SpriteIndex.
        _pauseButton._SpriteSize = new Vector2(8, 1);
        _pauseButton._SpriteIndex = 4;
        _pauseButton._IsButton = true;
        _pauseButton._IsUseAlpha = true;

        // Wobble that is copied onto many entities. RandomiseRollAnimation relies on this exact
        // keyframe layout: Angles frames 1 and 3 hold the tilt, and Speed frames 0, 2 and 4 hold
        // the speeds. Adding or reordering keyframes changes what it edits.
        UIAnimation rollPauseAni = UIManager.CreateUIAnimation(_pauseButton, "roll_ani");
        rollPauseAni.Angles.AddFrame(0, 0);
        rollPauseAni.Angles.AddFrame(1, 0, 0, -0.5f);
        rollPauseAni.Angles.AddFrame(2, 0, 0, 0);
        rollPauseAni.Angles.AddFrame(3, 0, 0, 0.5f);
        rollPauseAni.Angles.AddFrame(4, 0, 0, 0);

        rollPauseAni.Speed.AddFrame(0, 3);
        rollPauseAni.Speed.AddFrame(1, 0);
        rollPauseAni.Speed.AddFrame(2, 3);
        rollPauseAni.Speed.AddFrame(3, 0);
        rollPauseAni.Speed.AddFrame(4, 3);
        
        rollPauseAni._WrapMode = UI_WRAP_MODE.Infinite;
        rollPauseAni.Play(UI_PLAYBACK_TYPE.Play);
        
        // Copies the pause button into the top-left pin and switches it to frame 1, the idle
        // record icon. SetEveryPlayRecUI swaps between frames 1 and 7.
        _everyPlayRecButton = UIManager.CopyEntity<UISprite>(_pauseButton, leftPin, "button_everyPlayRec");
        _everyPlayRecButton._Position = new Vector3(5, -5);
        _everyPlayRecButton._SpriteIndex = 1;
        _everyPlayRecButton._IsButton = true;
        
        UIManager.CopyUIAnimation(_everyPlayRecButton, rollPauseAni, "roll_ani");
        RandomiseRollAnimation(_everyPlayRecButton);
        
        _everyPlayRecButton.SetActive(Everyplay.IsSupported());
        
        // Anchored to the input area below the battle view and hidden until a pause or result
        // shows it.
        _pausePin = UIManager.CreateEntity<UIPin>(null, "pause_pin");
        _pausePin._Pivot = UI_PIVOT.Bottom;
        _pausePin._Position = new Vector3(0, -UIVariable._InputViewHalf, 0);
        _pausePin._IsScreenBasePosition = true;
        _pausePin._IsInheritPivot = false;
        _pausePin.SetActive(false);
        
        // Pause animation.
        UIAnimation pauseAnimation = UIManager.CreateUIAnimation(_pausePin, "pause_ani");
        pauseAnimation.Position.AddFrame(0.00f, 640, UIVariable._InputViewHalf, 0);
        pauseAnimation.Position.AddFrame(0.10f, 320, UIVariable._InputViewHalf, 0);
        pauseAnimation.Position.AddFrame(0.25f, 0, UIVariable._InputViewHalf, 0);
        pauseAnimation.Speed.AddFrame(0.00f, 1);
        pauseAnimation.Speed.AddFrame(0.25f, 0.05f);
        pauseAnimation._WhenDoneType = UI_WHENDONE_TYPE.CallDelegate;
        pauseAnimation._DoneDelegate = SetResultEveryStop;
        
        UIImage pauseBack = UIManager.CreateEntity<UIImage>(_pausePin, "back_pause");
        pauseBack._Texture = "back_board";
        pauseBack._Position = new Vector3(0, 0, -0.5f);
        pauseBack._Size = new Vector2(640, UIVariable._InputViewHeight);
        pauseBack._Colour = new Color(0.4570312f, 0.4960937f, 0.4726562f);
        pauseBack._IsScreenBaseSize = true;
        pauseBack._IsAutoUpdate = false;

        _resumeButton = UIManager.CreateEntity<UISprite>(_pausePin, "button_resume");
        _resumeButton._Texture = "battle_menu_long_button";
        _resumeButton._Size = new Vector2(620, 150);
        _resumeButton._Position = new Vector3(0, 210, -1);
        // Long-button texture with four frames stacked vertically. Resume uses frame 0, reset
        // frame 1, main frame 2, and SetResultUI switches main to frame 3.
        _resumeButton._SpriteSize = new Vector2(1, 4);
        _resumeButton._SpriteIndex = 0;
        _resumeButton._IsButton = true;
        _resumeButton._IsUseAlpha = true;
        
        UIManager.CopyUIAnimation(_resumeButton, rollPauseAni, "roll_ani");
        
        _stageFail = UIManager.CreateEntity<UIImage>(centrePin, "img_stageFail");
        _stageFail._Position = new Vector3(0, 40);
        _stageFail._Size = new Vector3(422, 292);
        _stageFail._Texture = "level_fail";
        _stageFail._IsUseAlpha = true;
        
        UIManager.CopyUIAnimation(_stageFail, rollPauseAni, "roll_ani");
        RandomiseRollAnimation(_stageFail);
        
        _stageFail.SetActive(false);
        
        _stageSuccess = UIManager.CreateEntity<UIImage>(centrePin, "img_stageSuccess");
        _stageSuccess._Position = new Vector3(0, 40);
        _stageSuccess._Size = new Vector3(482, 302);
        _stageSuccess._Texture = "level_success";
        _stageSuccess._IsUseAlpha = true;
        
        UIManager.CopyUIAnimation(_stageSuccess, rollPauseAni, "roll_ani");
        RandomiseRollAnimation(_stageSuccess);
        
        _stageSuccess.SetActive(false);
        
        _pauseTitle = UIManager.CreateEntity<UIImage>(centrePin, "img_pauseTitle");
        _pauseTitle._Position = new Vector3(0, 50);
        _pauseTitle._Size = new Vector2(573, 309);
        _pauseTitle._Texture = "pause_title";
        _pauseTitle._IsUseAlpha = true;
        
        UIManager.CopyUIAnimation(_pauseTitle, rollPauseAni, "roll_ani");
        RandomiseRollAnimation(_pauseTitle);
        
        _pauseTitle.SetActive(false);

        // Reset and main are copies of resume that differ only in height and frame.
        _resetButton = UIManager.CopyEntity<UISprite>(_resumeButton, "button_reset");
        _resetButton._Position = new Vector3(0, 50, -1);
        _resetButton._SpriteIndex = 1;

        _mainButton = UIManager.CopyEntity<UISprite>(_resumeButton, "button_main");
        _mainButton._Position = new Vector3(0, -110, -1);
        _mainButton._SpriteIndex = 2;
        
        RandomiseRollAnimation(_resumeButton);
        RandomiseRollAnimation(_resetButton);
        RandomiseRollAnimation(_mainButton);

        // Anchored bottom-right. Buttons copied into it sit 100 units apart going left, at x -10,
        // -110, -210 and -310.
        _optionPin = UIManager.CreateEntity<UIPin>(null, "option_pin");
        _optionPin._Pivot = UI_PIVOT.BottomRight;
        _optionPin._IsScreenBasePosition = true;
        _optionPin.SetActive(false);
        
        // Option buttons are copies of the pause button with a larger size, so they share its
        // eight-frame texture.
        _effectButton = UIManager.CopyEntity<UISprite>(_pauseButton, _optionPin, "button_effect");
        _effectButton._Size = new Vector3(90, 87);
        _effectButton._Position = new Vector3(-10, 10, -1);
        _effectButton._SpriteIndex = 3;

        _bgmButton = UIManager.CopyEntity<UISprite>(_effectButton, "button_bgm");
        _bgmButton._Position = new Vector3(-110, 10, -1);
        _bgmButton._SpriteIndex = 2;
        
        _helpButton = UIManager.CopyEntity<UISprite>(_effectButton, "button_help");
        _helpButton._Position = new Vector3(-210, 10, -1);
        _helpButton._SpriteIndex = 6;
        
        _everyPlayPlayButton = UIManager.CopyEntity<UISprite>(_effectButton, "button_everyPlayPlay");
        _everyPlayPlayButton._Position = new Vector3(-310, 10, -1);
        _everyPlayPlayButton._SpriteIndex = 5;
        _everyPlayPlayButton._IsButton = true;
        
        // Colours the new music and effect buttons from the current audio settings.
        SetSoundButton();

        _stageNoText = UIManager.CreateEntity<UIStyledText>(_optionPin, "text_stageNo");
        _stageNoText._Pivot = UI_PIVOT.Centre;
        _stageNoText._Position = new Vector3(-520, 45, -1);
        _stageNoText._IsScreenBasePosition = true;
        
        UIManager.CopyUIAnimation(_stageNoText, rollPauseAni, "roll_ani");
        
        // Option buttons wobble with a wider tilt (1.5 instead of the default 0.5).
        RandomiseRollAnimation(_effectButton, 1.5f);
        RandomiseRollAnimation(_bgmButton, 1.5f);
        RandomiseRollAnimation(_everyPlayPlayButton, 1.5f);
        RandomiseRollAnimation(_stageNoText, 1.5f);
        
        _everyPlayPlayButton.SetActive(Everyplay.IsSupported());

// Help.
        _helpPin = UIManager.CreateEntity<UIPin>(null, "help_pin");
        _helpPin._Pivot = UI_PIVOT.Centre;
        _helpPin._Position = new Vector3(0, 0, -2);
        _helpPin._IsScreenBasePosition = true;
        _helpPin.SetActive(false);

        // Counts pages across all groups, so each image gets a unique name and texture. With
        // counts 3 and 1 it runs 0 to 3, and page 3 uses texture "help_03".
        int helpNo = 0;

        for (int i = 0; i < _help.Length; i++)
        {
            _help[i].Img = new UIImage[_help[i].Count];

            for (int j = 0; j < _help[i].Img.Length; j++)
            {
                _help[i].Img[j] = UIManager.CreateEntity<UIImage>(_helpPin, "img_help_" + helpNo);
                _help[i].Img[j]._Size = new Vector3(856, 1136);
                _help[i].Img[j]._Texture = string.Format("help_{0:00}", helpNo);
                _help[i].Img[j].SetActive(false);
                _help[i].Img[j]._IsButton = true;
                _help[i].Img[j]._IsUseAlpha = true;

                UIText text1 = UIManager.CreateEntity<UIText>(_help[i].Img[j], "text_help_" + helpNo);
                text1._Size = new Vector2(0.9f, 0.9f);
                text1._Colour = Color.white;
                
                // Each page number gets its own text ids and positions. Pages 1 and 2 also get a
                // second text line copied from the first.
                if (helpNo == 0)
                {
                    text1._Text = Text.GetString(2000);
                    text1._Position = new Vector3(0, 140, -0.1f);
                }
                else if (helpNo == 1)
                {
                    text1._Text = Text.GetString(2001);
                    text1._Position = new Vector3(105, 400, -0.1f);
                    
                    UIText text1_2 = UIManager.CopyEntity<UIText>(text1, "text_help_" + helpNo + "_2");
                    text1_2._Text = Text.GetString(2002);
                    text1_2._Position = new Vector3(0, 130, -0.1f);
                }
                else if (helpNo == 2)
                {
                    text1._Text = Text.GetString(2003);
                    text1._Position = new Vector3(50, 420, -0.1f);
                    
                    UIText text1_2 = UIManager.CopyEntity<UIText>(text1, "text_help_" + helpNo + "_2");
                    text1_2._Text = Text.GetString(2004);
                    text1_2._Position = new Vector3(0, -60, -0.1f);
                }
                else if (helpNo == 3)
                {
                    text1._Text = Text.GetString(2005);
                    text1._Position = new Vector3(0, 80, -0.1f);
                }
                
                helpNo++;
            }
        }
        
// Normal.
        if (Variable.LevelDifficulty == LEVEL_DIFFICULTY.Normal)
        {
// Notice.
            if ((_themeLevelNo == 0) ||
                (_themeLevelNo == 1) ||
                (_themeLevelNo == 2) ||
                (_themeLevelNo == 3) ||
                (_themeLevelNo == 8) ||
                (_themeLevelNo == 16))
            {
                _noticePin = UIManager.CreateEntity<UIPin>(null, "noticePin");
                _noticePin._Pivot = UI_PIVOT.Top;
                _noticePin.SetActive(false);
            
                UIImage noticeBack = UIManager.CreateEntity<UIImage>(_noticePin, "img_noticeBack");
                noticeBack._Pivot = UI_PIVOT.Bottom;
                noticeBack._Size = new Vector3(640, 50);
                noticeBack._Texture = "white";
                noticeBack._Colour = Color.yellow;
                noticeBack._Position = new Vector3(0, 0, -1);
                noticeBack._IsUseAlpha = true;
                noticeBack._IsAutoUpdate = false;
                noticeBack._IsScreenBaseSize = true;
            
                UIText notice = UIManager.CreateEntity<UIText>(noticeBack, "text_notice");
                notice._Pivot = UI_PIVOT.Centre;
                notice._Size = new Vector2(0.7f, 0.7f);
                notice._Colour = Color.black;
                notice._Position = new Vector3(0, 0, -0.1f);
                // Text id offset by the stage index. For example, stage index 8 reads string 308.
                notice._Text = Text.GetString(300 + _themeLevelNo);
            
                // Fades in while sliding down 50 units in 0.5 seconds, holds until 3.0 seconds,
                // slides back by 3.5 seconds, then deactivates the pin.
                UIAnimation noticeAni = UIManager.CreateUIAnimation(_noticePin, "noticeAni");
                noticeAni._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
                noticeAni.Alpha.AddFrame(0.0f, 0.0f);
                noticeAni.Alpha.AddFrame(0.5f, 1.0f);
                noticeAni.Position.AddFrame(0.0f, 0, 0);
                noticeAni.Position.AddFrame(0.5f, 0, -50);
                noticeAni.Position.AddFrame(3.0f, 0, -50);
                noticeAni.Position.AddFrame(3.5f, 0, 0);
                noticeAni.Alpha.AddFrame(3.0f, 1.0f);
                noticeAni.Alpha.AddFrame(3.5f, 1.0f);
            }
        }
        
        SpellCaster.Initialise();
    }
    
    /// <summary>
    /// Shows each sound toggle white when on and gray when off. It runs after every toggle in
    /// ControlPause.
    /// </summary>
    private void SetSoundButton()
    {
        if (Audio.IsTurnUpMusic)
        {
            _bgmButton._Colour = Color.white;
        }
        else
        {
            _bgmButton._Colour = Color.gray;
        }
        
        if (Audio.IsTurnUpEffect)
        {
            _effectButton._Colour = Color.white;
        }
        else
        {
            _effectButton._Colour = Color.gray;
        }
    }
    
    /// <summary>
    /// Restarts the same stage from the pause or result panel. It restores the button states that
    /// SetResultUI changed, re-initialises BattleLogic, and redraws stack, life and stage label
    /// from the fresh values.
    /// </summary>
    private void ResetUI()
    {
        _introWaitTimer = 0;
        
        _resumeButton._IsButton = true;
        _resumeButton._Colour = Color.white;
        
        _mainButton._SpriteIndex = 2;
        
        _pauseButton._IsButton = true;
        
        // The logic still reports Pause or Result at this point. SetEveryPlayRecUI may therefore
        // disable the record button, so the next-but-one line enables it regardless.
        SetEveryPlayStop();
        SetEveryPlayRecUI(false);
        
        _everyPlayRecButton._IsButton = true;
        
        _pausePin.SetActive(false);
        _optionPin.SetActive(false);
        
        _readyImg.SetActive(false);
        _stageFail.SetActive(false);
        _stageSuccess.SetActive(false);
        
        _pauseTitle.SetActive(false);
        
        _partyTimeProgressBack.SetActive(false);
        
        SpellCaster.Reset();
        
        // Init has to come before the SetStackUI, SetLifeUI and SetStageLevUI calls below, so they
        // read the restarted stage's counts.
        _battleLogic.Init(_themeNo, _levelNo, _charType, this, Variable.LevelDifficulty);
        
        SetStackUI();
        SetLifeUI(_battleLogic.NowLifeCount);
        SetStageLevUI();
        
        _readyImg.SetActive(true);
    }
    
    /// <summary>
    /// Sets the stack target fill and the "now/total" text. For example, 3 of 10 shows "3/10" with
    /// target 0.3. The division is done in float, so the ratio is not cut to zero. A full stack
    /// shows the skill image and its button.
    /// </summary>
    private void SetStackUI()
    {
        _stackFillAmount = ((float) _battleLogic.NowStackCount / (float) _battleLogic.TotalStackCount);
        _stackText._Text = string.Format("{0}/{1}", _battleLogic.NowStackCount, _battleLogic.TotalStackCount);
        _stackText.UpdateEntity(null);
        
        if (_battleLogic.NowStackCount == _battleLogic.TotalStackCount)
        {
            _skillActiveImg.SetActive(true);
            _skillActiveButton.SetActive(true);
        }
        else
        {
            _skillActiveImg.SetActive(false);
        }
    }

    private void Update()
    {
        Control();
    }
    
    /// <summary>
    /// Uses Time.deltaTime here, which Unity reports as the fixed timestep inside FixedUpdate.
    /// </summary>
    private void FixedUpdate()
    {
        // Places the life pin at the hero's head, shifted 1.5 units left and 0.45 units up in
        // world space.
        _lifePin.WorldToUIPosition(Hero.HeadPosition + new Vector3(-1.5f, 0.45f));
        
        if (Mathf.Approximately(_stackBar._FillAmount, _stackFillAmount) == false)
        {
            _stackBar._FillAmount = Math.QuadraticBezierCurves(_stackBar._FillAmount, _stackFillAmount, _stackFillAmount, Time.deltaTime);
        }
        
        // Party progress and notice timing advance only during the active battle phase, not while
        // paused or during intro, help, ready or result.
        if (_battleLogic.State == STATE.Play &&
            _battleLogic.BattleState == BATTLE_STATE.Battle)
        {
            PartyTimeUpdate();
            
            if (_noticePin != null)
            {
                _noticeTimer -= Time.deltaTime;
                
                if (_noticeTimer < 0)
                {
                    _noticeTimer = 20;
                    
                    _noticePin.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
                    _noticePin.SetActive(true);
                }
            }
        }
    }

    private void PartyTimeUpdate()
    {
        // Overwrites the bar fill on every battle tick, so the value OnEnemyWave sets is quickly
        // replaced by this ratio.
        _partyTimeProgressBar._FillAmount = (_battleLogic.PartyTime) / 9f;
    }
    
    /// <summary>
    /// On means recording: frame 7 with the button disabled. Off shows frame 1 and enables the
    /// button only when the logic is not paused and recording is supported.
    /// </summary>
    private void SetEveryPlayRecUI(bool isOn)
    {
        if (isOn)
        {
            _everyPlayRecButton._SpriteIndex = 7;
            _everyPlayRecButton._IsButton = false;
        }
        else
        {
            _everyPlayRecButton._SpriteIndex = 1;
            
            if (_battleLogic.State == STATE.Pause)
            {
                _everyPlayRecButton._IsButton = false;
            }
            else
            {
                _everyPlayRecButton._IsButton = Everyplay.IsRecordingSupported();
            }
        }
    }
    
    /// <summary>
    /// Does nothing unless a recording is running or paused. Otherwise it stops it, marks that a
    /// replay exists for the replay button, and attaches the stage's theme, level and difficulty as
    /// metadata.
    /// </summary>
    private void SetEveryPlayStop()
    {
        if (Everyplay.IsRecording() == false &&
            Everyplay.IsPaused() == false)
        {
            return;
        }
        
        Variable.IsHaveReplay = true;
        
        Everyplay.StopRecording();
        
        Dictionary<string, object> meta = new Dictionary<string, object>()
        {
            { "Theme", _battleLogic._StageInfo.Theme },
            { "Level", _battleLogic._StageInfo.No },
            { "Difficulty", Variable.LevelDifficulty.ToString() },
        };

        Everyplay.SetMetadata(meta);
    }

    /// <summary>
    /// Pause and Result share the panel input handler. Other states take no input here.
    /// </summary>
    private void Control()
    {
        switch (_battleLogic.State)
        {
        case STATE.Play:  	ControlPlay();  break;
        case STATE.Result:
        case STATE.Pause: 	ControlPause(); break;
        }
    }
  
    /// <summary>
    /// Handles taps on the pause or result panel. Nothing happens until the panel is active, a
    /// control is in progress and a press-release on a UI entity finishes. While help pages are
    /// open, taps only turn pages, passing false so the battle state is not changed.
    /// </summary>
    private void ControlPause()
    {
        if (_pausePin.Active == false)
        {
            return;
        }
        
        if (Controller.GetControl() == false)
        {
            return;
        }
        
        UIManager.UpdateTouch();
        
        if (UIManager.CheckDownUp() == false)
        {
            return;
        }
        
        if (_helpPin.Active == true)
        {
            ControlPlayHelp(false);
            
            return;
        }
        
        // Plays the click for any completed tap on the panel, even one that matches none of the
        // buttons below.
        Audio.PlayEffect(AUDIO_EFFECT.Click);
        
        if (UIManager.UppedEntity == _resumeButton)
        {
            SetPause(false);
        }
        else if (UIManager.UppedEntity == _resetButton)
        {
            // Restart path: unpauses music, returns to ready music, puts the hero idle and
            // unpauses effects before ResetUI rebuilds the stage.
            Audio.PauseMusic(false);
            Audio.ChangeMusic(AUDIO_MUSIC.Ready);
            
            Hero.SetAnimation(HERO_ANIMATION_TYPE.idle);
            EffectManager._IsPauseEffects = false;
            ResetUI();
        }
        else if (UIManager.UppedEntity == _mainButton)
        {
            // Stops this GameObject's scripts from taking more input, then plays the fade-out
            // whose done delegate loads the main scene.
            Script.EnableScripts(gameObject, false);
            
            Audio.ChangeMusic(AUDIO_MUSIC.Main);
            
            _curtain.ChangeAnimation("fade_out");
            _loading.ChangeAnimation("fade_out");
            
            _curtain.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
            _loading.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
        }
        else if (UIManager.UppedEntity == _effectButton)
        {
            Audio.TurnEffect(!Audio.IsTurnUpEffect);
            SetSoundButton();
        }
        else if (UIManager.UppedEntity == _bgmButton)
        {
            Audio.TurnMusic(!Audio.IsTurnUpMusic);
            SetSoundButton();
        }
        else if (UIManager.UppedEntity == _helpButton)
        {
            // Help opened from the menu always starts at the first group. ControlPlayHelp then
            // also shows later groups whose Level the stage has reached.
            _helpPin.SetActive(true);
            
            _helpLevel = 0;
            _helpIndex = 0;
            _help[_helpLevel].Img[_helpIndex].SetActive(true);
        }
        else if (UIManager.UppedEntity == _everyPlayPlayButton)
        {
            // Stops any recording first, so the replay played next is the newest one.
            if (Everyplay.IsRecording() ||
                Everyplay.IsPaused())
            {
                SetEveryPlayStop();
                SetEveryPlayRecUI(false);
            }
            
            if (Variable.IsHaveReplay)
            {
                Everyplay.PlayLastRecording();
            }
            else
            {
                Everyplay.Show();            
            }
        }
    }
    
    /// <summary>
    /// Moves through the battle phases: Intro waits 0.5 seconds, Help waits for its pages to close,
    /// and Ready waits for a press. During Battle, spell strokes are checked first, then UI
    /// buttons, then taps on world objects. The first handler that consumes the input ends this
    /// frame's handling.
    /// </summary>
    private void ControlPlay()
    {
        switch (_battleLogic.BattleState)
        {
        case BATTLE_STATE.Intro:
            _introWaitTimer += Time.deltaTime;

            if (_introWaitTimer < 0.5f)
            {
                return;
            }
            
            _battleLogic.SetBattleState(BATTLE_STATE.Help);
            
            break;
        case BATTLE_STATE.Help:
            // With no help showing, for example when CheckHelp found no matching group, the battle
            // moves straight to Ready.
            if (_helpPin.Active == false)
            {
                _battleLogic.SetBattleState(BATTLE_STATE.Ready);
                
                return;
            }
            
            if (Controller.GetDownUp() == false)
            {
                return;
            }
            
            UIManager.UpdateTouch();
            
            if (UIManager.CheckDownUp() == false)
            {
                return;
            }
            
            ControlPlayHelp(true);

            break;
        case BATTLE_STATE.Ready:
            ControlPlayReady();
            break;
        case BATTLE_STATE.Battle:
            if (Controller.GetControl() == false)
            {
                return;
            }
                
            UIManager.UpdateTouch();
            
            if (ControlPlayCast() == true)
            {
                return;
            }
            
            if (ControlPlayUI() == true)
            {
                return;
            }
            
            if (ControlObjectSelection() == true)
            {
                return;
            }
            
            break;
        }
    }
    
    /// <summary>
    /// Acts only when the released entity is the visible page. It hides that page and shows the
    /// next page in the group. At the end of a group it moves to the next group if that group's
    /// Level is at or below the stage index, otherwise it closes help. For example, menu help on
    /// stage index 10 shows 3 pages and then 1 more, while on stage index 0 it closes after 3. The
    /// isStart flag advances the battle to Ready only for start-of-stage help.
    /// </summary>
    private void ControlPlayHelp(bool isStart)
    {
        if (UIManager.UppedEntity != _help[_helpLevel].Img[_helpIndex])
        {
            return;
        }
        
        Audio.PlayEffect(AUDIO_EFFECT.Click);
        
        _help[_helpLevel].Img[_helpIndex].SetActive(false);
        
        if (_helpIndex < _help[_helpLevel].Count - 1)
        {
            _help[_helpLevel].Img[++_helpIndex].SetActive(true);
        }
        else
        {
            if (_helpLevel < _help.Length - 1)
            {
                if (_help[++_helpLevel].Level <= _themeLevelNo)
                {
                    _helpIndex = 0;
                    _help[_helpLevel].Img[_helpIndex].SetActive(true);
                    
                    return;
                }
            }
        
            _helpPin.SetActive(false);
            
            if (isStart)
            {
                _battleLogic.SetBattleState(BATTLE_STATE.Ready);
            }
        }
    }
    
    /// <summary>
    /// Any press hides the Ready prompt, begins the battle and switches to battle music.
    /// </summary>
    private void ControlPlayReady()
    {
        if (Controller.GetDown())
        {
            _readyImg.SetActive(false);
            
            _battleLogic.SetBattleState(BATTLE_STATE.Battle);
            
            Audio.ChangeMusic(AUDIO_MUSIC.Battle);
        }
    }
    
    /// <summary>
    /// Turns press, drag and release into spell casting. A press starts a stroke only on a UI
    /// entity that SpellCaster accepts. A drag can start a stroke if none is in progress. A release
    /// of an active stroke reads the pattern: fewer than two entries is discarded, otherwise it
    /// goes to BattleLogic.AttackPattern. Returns true when the input was used for casting, so
    /// ControlPlay skips buttons and world taps.
    /// </summary>
    private bool ControlPlayCast()
    {
        if (Controller.State == ControllerState.Down)  
        {
            if (UIManager.DownedEntity == null)
            {
                return false;
            }
            
            SpellCaster.Reset();
            
            if (SpellCaster.Control() == false)
            {
                return false;
            }
            
            _isPlayCast = true;
            
            Audio.PlayEffect(AUDIO_EFFECT.SpellLink);
            
            return true;
        }
        else if (Controller.State == ControllerState.Move)   
        {
            if (_isPlayCast == false)
            {
                SpellCaster.Reset();
                
                if (SpellCaster.Control() == false)
                {
                    return false;
                }
                
                _isPlayCast = true;
            }
            
            SpellCaster.Control();
            
            return true;
        }
        else if (Controller.State == ControllerState.Up)
        {
            if (_isPlayCast == false)
            {
                return false;
            }
            
            byte[] pattern = SpellCaster.GetPattern();
            
            _isPlayCast = false;
            
            if ((pattern == null) || 
                (pattern.Length < 2))
            {
                // A tap without a real stroke still counts as handled, so it does not fall through
                // to buttons or world objects.
                SpellCaster.Reset();
                return true;
            }
            
            bool isSuccess = _battleLogic.AttackPattern(pattern);
            
            if (isSuccess)
            {
                Audio.PlayEffect(AUDIO_EFFECT.SpellAtack);
            }
            else
            {
                Audio.PlayEffect(AUDIO_EFFECT.SpellFail);
            }
            
            SpellCaster.ButtonEffect(isSuccess);
            // Called with false after an attack, unlike the plain Reset used when starting or
            // discarding a stroke.
            SpellCaster.Reset(false);
            
            return true;
        }   
        
        return false;
    }
    
    /// <summary>
    /// Returns true for every completed press-release on a UI entity, even one that matches no
    /// button, so such taps never reach world-object selection.
    /// </summary>
    private bool ControlPlayUI()
    {
        if (UIManager.CheckDownUp() == false)
        {
            return false;
        }
        
        // The skill button plays its character's skill sound instead of the click.
        if (UIManager.UppedEntity != _skillActiveButton)
        {
            Audio.PlayEffect(AUDIO_EFFECT.Click);
        }
        
        if (UIManager.UppedEntity == _pauseButton)
        {
            SetPause(true);
        }
        else if (UIManager.UppedEntity == _everyPlayRecButton)
        {
            // An unsupported recorder still consumes the tap.
            if (Everyplay.IsRecordingSupported() == false)
            {
                return true;
            }
            
            SetEveryPlayRecUI(true);
            
            Everyplay.StartRecording();
        }
        else if (UIManager.UppedEntity == _skillActiveButton)
        {
            _battleLogic.AttackSkill();
            
            // Redraws the stack after the skill, so the bar and skill button follow the logic's
            // new stack count.
            SetStackUI();
            
            switch (_battleLogic.Character.Type)
            {
            case CHARACTER_TYPE.Novice:     Audio.PlayEffect(AUDIO_EFFECT.SkillNovice); break;
            case CHARACTER_TYPE.Knight:     Audio.PlayEffect(AUDIO_EFFECT.SkillKnight); break;
            case CHARACTER_TYPE.Wizard:     Audio.PlayEffect(AUDIO_EFFECT.SkillWizard); break;
            case CHARACTER_TYPE.Sorceress:  Audio.PlayEffect(AUDIO_EFFECT.SkillSorceress); break;
            case CHARACTER_TYPE.Alchemist:  Audio.PlayEffect(AUDIO_EFFECT.SkillAlchemist); break;
            case CHARACTER_TYPE.Launcher:   Audio.PlayEffect(AUDIO_EFFECT.SkillLauncher); break;
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Pausing disables the pause and record buttons, slides in the panel with options and title,
    /// sets the logic to Pause and pauses any recording. Resuming reverses this. The record button
    /// is re-enabled only when no recording is running or paused, because during recording it must
    /// stay disabled. Effects pause state follows the flag in both cases.
    /// </summary>
    private void SetPause(bool isPause)
    {
        if (isPause)
        {
            Audio.PauseMusic(true);
            
            _pauseButton._IsButton = false;
            _everyPlayRecButton._IsButton = false;
            
            _pausePin.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
            _pausePin.SetActive(true);
            
            _optionPin.SetActive(true);
            
            _pauseTitle.SetActive(true);
            
            _battleLogic.SetState(STATE.Pause);
            
            if (Everyplay.IsRecording())
            {
                Everyplay.PauseRecording();
            }
        }
        else
        {
            Audio.PauseMusic(false);
            
            _pauseTitle.SetActive(false);
            
            _pausePin.SetActive(false);
            
            _optionPin.SetActive(false);
            
            _pauseButton._IsButton = true;
            
            _battleLogic.SetState(STATE.Play);
            
            if (Everyplay.IsPaused())
            {
                Everyplay.ResumeRecording();
            }   
            
            if (!Everyplay.IsRecording() &&
                !Everyplay.IsPaused())
            {
                _everyPlayRecButton._IsButton = true;
            }
        }
        
        EffectManager._IsPauseEffects = isPause;
    }
    
    /// <summary>
    /// Reuses the pause panel for the result. Every panel button starts disabled until the slide-in
    /// finishes and SetResultEveryStop enables reset and main. Resume stays disabled and gray. On
    /// success, main shows frame 3 except on stage 16.
    /// </summary>
    private void SetResultUI(bool isSuccess)
    {
        _pauseButton._IsButton = false;
        _everyPlayRecButton._IsButton = false;
        _everyPlayRecButton._SpriteIndex = 1;
        
        _pausePin.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
        _pausePin.SetActive(true);
        
        _optionPin.SetActive(true);
        
        _pauseTitle.SetActive(false);
        
        if (isSuccess)
        {
            if (_battleLogic._StageInfo.No != 16)
            {
                _mainButton._SpriteIndex = 3;
            }
        }
        
        _mainButton._IsButton = false;
        _resetButton._IsButton = false;
        
        _resumeButton._IsButton = false;
        _resumeButton._Colour = Color.gray;
        
        Audio.ChangeMusic(AUDIO_MUSIC.Ready);
        
        if (isSuccess)
        {
            _stageSuccess.SetActive(true);
        }
        else
        {
            _stageFail.SetActive(true);
        }
     }
     
     /// <summary>
     /// End of the panel slide-in. It re-enables reset and main, then stops any recording only when
     /// a success or fail image is showing, so a plain pause keeps recording paused.
     /// </summary>
     private void SetResultEveryStop()
     {
        _mainButton._IsButton = true;
        _resetButton._IsButton = true;
        
        if (_stageSuccess.Active == false &&
            _stageFail.Active == false)
        {
            return;
        }
        
        if (Everyplay.IsRecording() ||
            Everyplay.IsPaused())
        {
            SetEveryPlayStop();
        }
     }
    
    /// <summary>
    /// Only a release tests world objects. It raycasts from the main camera through the touch point
    /// and tries enemy, then item, then ladder. The first component found on the hit object decides
    /// the action.
    /// </summary>
    private bool ControlObjectSelection()
    {
        if (Controller.State != ControllerState.Up)
        {
            return false;
        }
        
        RaycastHit hitInfo = new RaycastHit();
        
        Ray ray = Camera.main.ScreenPointToRay(Controller.GetPoint());

        bool isHit = Physics.Raycast(ray, out hitInfo);

        if (isHit == false)
        {
            return false;
        }
        
        if (CheckEnemySelection(ref hitInfo))
        {
            return true;
        }

        if (CheckItemSelection(ref hitInfo))
        {
            return true;
        }

        if (CheckLadderSelection(ref hitInfo))
        {
            return true;
        }
    
        return false;
    }
    
    private bool CheckEnemySelection(ref RaycastHit hitInfo)
    {
        // The comparison with false uses Unity's object-to-bool conversion, which is false for a
        // missing or destroyed component.
        Enemy enemy = hitInfo.transform.GetComponent<Enemy>();
        
        if ((enemy == false))
        {
            return false;
        }
        
        _battleLogic.AttackTouchEnemy(enemy);
        
        Audio.PlayEffect(AUDIO_EFFECT.EnemyTouch);
        
        return true;
    }
    
    private bool CheckItemSelection(ref RaycastHit hitInfo)
    {
        Item item = hitInfo.transform.GetComponent<Item>();
        
        if ((item == false))
        {
            return false;
        }
        
        // A stack item refreshes the stack UI and plays its sound. A bomb is consumed with no UI
        // change here. Any other result returns false, so the ladder check still runs on the same
        // hit.
        DROP_ITEM dropItem = _battleLogic.SetTakeItem(item);
        
        switch (dropItem)
        {
        case DROP_ITEM.Stack:
            SetStackUI();
            Audio.PlayEffect(AUDIO_EFFECT.ItemStack);
            break;
        case DROP_ITEM.Bomb:
            break;
        default:
            return false;
        }
        
        return true;
    }
    
    private bool CheckLadderSelection(ref RaycastHit hitInfo)
    {
        Ladder ladder = hitInfo.transform.GetComponent<Ladder>();
        
        if ((ladder == false))
        {
            return false;
        }
        
        ladder.SetFallDown();
        Audio.PlayEffect(AUDIO_EFFECT.EnemyTouch);
        
        return true;
    }
    
    private void SetLifeUI(int lifeCount)
    {
        // Shows the count with an "x" prefix. For example, 3 lives shows "x3".
        _lifeText._Text = "x" + lifeCount;
        _lifeText.UpdateEntity(null);
    }
    
    /// <summary>
    /// Done delegate of the curtain's fade_out animation.
    /// </summary>
    private void LoadMainScene()
    {
        Application.LoadLevel("main");
    }
    
    /// <summary>
    /// Refreshes the stack after a kill. On stage 16 it also updates the score text.
    /// </summary>
    public void OnEnemyKill()
    {
        SetStackUI();
        
        if (_battleLogic._StageInfo.No != 16)
        {
            return;
        }
        
        _nowScoreText._Text = string.Format("Score:{0}", _battleLogic.Score);
        _nowScoreText.UpdateEntity(null);
    }
    
    /// <summary>
    /// Flashes the heart-break overlay and redraws the remaining life count.
    /// </summary>
    public void OnEnemyClimb()
    {
        _heartBreakImg.SetActive(true);
        _heartBreakImg.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
        
        Audio.PlayEffect(AUDIO_EFFECT.HeartBreak);
        
        SetLifeUI(_battleLogic.NowLifeCount);
    }
    
    public void OnGetInk()
    {
        // The integer overload of Random.Range excludes the maximum, so this picks frames 0 to 3
        // of the 2×2 sheet.
        _inkImage._SpriteIndex = UnityEngine.Random.Range(0, 4);
        _inkImage.SetActive(true);
        _inkImage.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
    }
    
    /// <summary>
    /// At a wave start it shows the swarm banner, refills the party bar and shows its background.
    /// At a wave end it hides the bar again.
    /// </summary>
    public void OnEnemyWave(bool isStart)
    {
        if (isStart)
        {
            _swarmImg.SetActive(true);
            _swarmImg.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play);
            
            _partyTimeProgressBar._FillAmount = 1;
            _partyTimeProgressBack.SetActive(true);
            
            Audio.PlayEffect(AUDIO_EFFECT.Incomming);
        }
        else
        {
            _partyTimeProgressBack.SetActive(false);
        }
    }
    
    public void OnStageFail()
    {
        SetResultUI(false);
    }
    
    /// <summary>
    /// Saves stage progress. If this level is at or past the last cleared level, the last cleared
    /// level becomes this level + 1 and that next level's mark is set to 1. This level's mark
    /// becomes 3 on Hard; otherwise it is raised to 2 without lowering a higher mark. For example,
    /// theme 0 level 4 cleared on Normal with last clear 4 stores 5, sets "stage_Clear_level_0_5"
    /// to 1 and sets level 4's mark to at least 2.
    /// </summary>
    public void OnStageSuccess()
    {
        SetResultUI(true);
        
        Variable.IsBattleSuccess = true;
        
        string current = "stage_Clear_level_" + _themeNo + "_";
        int lastClearLevel = PlayerPrefsCrypt.GetInt("stage_lastClear_level_" + _themeNo, 0);
        
        if (lastClearLevel <= _levelNo)
        {
            PlayerPrefsCrypt.SetInt("stage_lastClear_level_" + _themeNo, _levelNo + 1);
            
            PlayerPrefsCrypt.SetInt(current + (_levelNo + 1), 1);
        }
        
        if (Variable.LevelDifficulty == LEVEL_DIFFICULTY.Hard)
        {
            PlayerPrefsCrypt.SetInt(current + _levelNo, 3);
        }
        else 
        {
            if (PlayerPrefsCrypt.GetInt(current + _levelNo, 0) < 2)
            {
                PlayerPrefsCrypt.SetInt(current + _levelNo, 2);
            }
        }
    }
    
    /// <summary>
    /// Saves challenge records for the theme. The play count goes up by one, the kill total adds
    /// this run's kills, the best score keeps the larger value, and the stored time keeps the
    /// larger GameTimer.
    /// </summary>
    public void OnStageClear()
    {
        SetResultUI(true);
        
        Variable.IsBattleSuccess = true;
        
        _challengeData.Play++;
        PlayerPrefsCrypt.SetInt("challenge_play_" + _themeNo, _challengeData.Play);
        
        _challengeData.Kill += _battleLogic.EnemyKillCount;
        PlayerPrefsCrypt.SetInt("challenge_kill_" + _themeNo, _challengeData.Kill);
        
        if (_challengeData.BestScore < _battleLogic.Score)
        {
            _challengeData.BestScore = _battleLogic.Score;
            PlayerPrefsCrypt.SetInt("challenge_score_" + _themeNo, _challengeData.BestScore);
        }
        
        if (_challengeData.BestTime < _battleLogic.GameTimer)
        {
            _challengeData.BestTime = _battleLogic.GameTimer;
            PlayerPrefsCrypt.SetFloat("challenge_time_" + _themeNo, _challengeData.BestTime);
        }
    }
    
    /// <summary>
    /// Pauses automatically only during an active battle, so intro, help, ready, pause and result
    /// are left unchanged.
    /// </summary>
    public void OnApplicationPause()
    {
        if (_battleLogic.State != STATE.Play)
        {
            return;
        }

        if (_battleLogic.BattleState != BATTLE_STATE.Battle)
        {
            return;
        }
        
        SetPause(true);
    }
    
    /// <summary>
    /// Gives an entity's copied wobble its own tilt (±angle) and three random speeds in [speedMin,
    /// speedMax]. It then starts playback at a random time between 0 and 4 seconds, so copied
    /// entities do not move in step. Entities that are missing or have no current animation are
    /// skipped.
    /// </summary>
    private void RandomiseRollAnimation(UIEntity entity, float angle = 0.5f, 
                                                     float speedMin = 3.0f, float speedMax = 5.0f)
    {
        if (entity == false)
        {
            return;
        }
        
        UIAnimation ani = entity.CurrentUIAnimation; 
        
        if (ani == null)
        {
            return;
        }
        
        ani.Angles.GetFrame(1)._Value.z = -angle;
        ani.Angles.GetFrame(3)._Value.z = angle;
        
        ani.Speed.GetFrame(0)._Value.x = UnityEngine.Random.Range(speedMin, speedMax);
        ani.Speed.GetFrame(2)._Value.x = UnityEngine.Random.Range(speedMin, speedMax);
        ani.Speed.GetFrame(4)._Value.x = UnityEngine.Random.Range(speedMin, speedMax);
        
        ani.Play(UnityEngine.Random.Range(0.0f, 4.0f), UI_PLAYBACK_TYPE.Play);
    }
}
