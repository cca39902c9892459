/*
 * Drives the game's front-end menu scene. Awake restores the last played theme, level and
 * character from encrypted prefs, starts the shared BattleLogic, builds every menu panel as a
 * UIPin of sprites, then applies purchase locks and level progress. Each frame Update reads input
 * and passes it to one Control method chosen by _menuState. Popups take priority, and the option
 * bar is handled after the panel. ChangePin slides the current panel out, slides the next one in
 * and shows the option buttons that fit it. Picking a level saves the choice and fades the
 * curtain, and the battle scene loads when that fade ends.
 */
using UnityEngine;
using System;

public class MainScene : MonoBehaviour
{
	/// <summary>
	/// Selects which Control method Update runs each frame. Shop, ShopChar and ShopTheme all share
	/// ControlShop, and LocalAds returns before the option bar is handled.
	/// </summary>
	enum MENU_STATE
	{
		Main,
		StageTheme,
		StageLevel,
		Shop,
		ShopChar,
		ShopTheme,
		Info,
		LocalAds
	}

	/// <summary>
	/// A menu sprite paired with its lock flag. CheckShopLock tints locked entries gray, and
	/// ControlStageTheme turns a locked selection into a shop popup instead of play.
	/// </summary>
	struct BUTTON
	{
		public UISprite Button;
		public bool IsLock;
	}
	
	/// <summary>
	/// Saved progress for one theme. Type holds one stored value per level button (16 entries).
	/// LastClearLevel bounds which buttons are enabled. ChallengeData holds the record shown once
	/// LastClearLevel reaches 15.
	/// </summary>
	struct LEVEL_INFO
	{
		public int[] Type;
		public int LastClearLevel;
		public CHALLENGE_DATA ChallengeData;
	}

	/// <summary>
	/// ChangePin copies _prevState into _menuState. Most callers overwrite _menuState right after
	/// that call, but the back button sets _prevState first, so the copy becomes the final state.
	/// </summary>
	MENU_STATE _menuState = MENU_STATE.Main, _prevState = MENU_STATE.Main;
	/// <summary>
	/// _nowPin is the panel on screen. ChangePin moves it into _prevPin before sliding it out.
	/// </summary>
	UIPin _prevPin = null, _nowPin = null;
	/// <summary>
	/// Indices of the selected theme, level and character. They are loaded from prefs in Awake,
	/// changed by the carousels, level grid and shop, and written back by SetSelectLevel.
	/// </summary>
	int _lastPlayTheme, _lastPlayLevel, _lastPlayChar;
	/// <summary>
	/// Allocated on the first CheckLevel call as three themes of 16 levels, and refilled from prefs
	/// on every call.
	/// </summary>
	LEVEL_INFO[] _levelInfo = null;

	/// <summary>
	/// Static so other code can reach this scene's battle logic through Logic. It is assigned in
	/// Awake before CreateUI, which calls into it through SetThemeDesc and SetShopCharDesc.
	/// </summary>
	static BattleLogic _battleLogic = null;
	public static BattleLogic Logic { get { return MainScene._battleLogic; } }
	
	/// <summary>
	/// Full-screen fade layer. Its fade_out animation ends by calling LoadBattleScene, so it
	/// doubles as the trigger for leaving the menu.
	/// </summary>
	UIImage _curtain = null;
	UISprite _loading = null;


	// Main
	UIPin _mainPin = null;
	/// <summary>
	/// The three main-menu buttons share one sprite sheet and differ only by position and sprite
	/// index.
	/// </summary>
	UISprite _mainPlayButton = null, _mainShopButton = null, _mainInfoButton = null;

	// Option	
	UIPin _optionPin = null;
	UISprite _backButton = null, _homeButton = null, _bgmButton = null, 
			_effectButton = null, _everyPlayButton = null, _saveResetButton = null;


	// Theme
	UIPin _stageThemePin = null;
	UISprite _selectThemeButton = null;
	/// <summary>
	/// Theme and character carousel entries. Their positions are rewritten every frame by
	/// RotateSlide rather than kept from CreateUI.
	/// </summary>
	BUTTON[] _themeButton = null, _charButton = null;	
	UIBoard _characterPad = null, _themePad = null;
	/// <summary>
	/// Rotating carousels for themes and characters. _Result.x holds the ring angle in degrees, and
	/// slot n faces front when it equals -n times the slot angle.
	/// </summary>
	UISlide _characterSlide = new UISlide(), _themeSlide = new UISlide();
	/// <summary>
	/// Last values written to the description texts. The value -1 means none yet, so the first
	/// SetThemeDesc and SetShopCharDesc calls always refresh.
	/// </summary>
	int _slideSelectTheme = -1;
	int _slideSelectChar = -1;

	// Level
	UIPin _stageLevelPin = null;
	/// <summary>
	/// Sixteen level buttons, indexed 0 to 15 in reading order across the 4 by 4 grid.
	/// </summary>
	UISprite[] _stageLevelButton = null;
	UIPin _stageLevelDescPin = null;
	UIStyledText _stageLevelDescText = null;
	UIPin _stageLevelChallengePin = null;
	UIStyledText _stageLevelChallengeText = null;


	// Shop
	UIPin _shopPin = null;
	UISprite _shopCharButton = null, _shopThemeButton = null, _shopRestoreButton = null;
	UIPin _shopCharPin = null;
	UISprite _shopCharBuyButton = null;
	BUTTON[] _shopCharType = null;
	UIPin _shopThemePin = null;
	UISprite _shopThemeBuyButton = null;
	/// <summary>
	/// Single theme-pack tile in the theme shop; its lock follows the ThemePack01 purchase.
	/// </summary>
	BUTTON _shopThemeType;
	UIStyledText _shopThemeBonusDesc = null;
	UIPin _shopDescPin = null;
	UIStyledText _shopThemeDesc = null, _shopCharDesc = null;

	// Info
	UIPin _infoPin = null;
	UISprite _infoMoreButton = null, _infoCreditButton = null, _infoCreditButtonMore = null;
	UIPin _infoMorePin = null, _infoCreditPin = null;
	UIImage _infoMoreFlipDuck = null;
	UIStyledText _infoCreditText = null;
	
	// LocalAds
	UIPin _localAdsPin = null;
	UIImage _localAdsImg = null, _localAdsClose = null;
		
	void Awake()
	{
		// The text, audio and UI managers are initialised first because CreateUI and the popups
		// below read strings and create entities through them.
		Text.Initialise();
		Audio.Initialise();
		UIManager.Initialise();
		
		Audio.PauseMusic( false );
		Audio.ChangeMusic( AUDIO_MUSIC.Main );
		
		// Init BattleLogic Data
		_lastPlayTheme = PlayerPrefsCrypt.GetInt( "stage_lastPlay_theme", 0 );
		_lastPlayLevel = PlayerPrefsCrypt.GetInt( "stage_lastPlay_level", 0 );
		_lastPlayChar = PlayerPrefsCrypt.GetInt( "stage_lastPlay_char", 0 );
		SceneryManager.Initialise( _lastPlayTheme );
		Hero.Initialise( (CHARACTER_TYPE)_lastPlayChar );
		Hero.SetAnimation( HERO_ANIMATION_TYPE.idle );
		// BattleLogic must sit on the same game object. It is stored before CreateUI because the
		// description setters called inside CreateUI use it.
		_battleLogic = gameObject.GetComponent<BattleLogic>();
		_battleLogic.Init( _lastPlayTheme, _lastPlayLevel, (CHARACTER_TYPE)_lastPlayChar , this);

		// Order matters: CheckShopLock and CheckLevel tint and enable buttons that CreateUI has
		// just made.
		CreateUI();
		CheckShopLock();
		CheckLevel();		
		
		// On return from a battle, the level panel opens directly instead of the main menu, and
		// the ad state is then handled.
		if ( Variable.IsBattleScene )
		{
			_prevPin = _stageThemePin;
			_prevState = MENU_STATE.StageTheme;
			
			// CreateUI already put the main panel on screen, so this call slides it out. ChangePin
			// copies _prevState, StageTheme, into _menuState, and the next line sets StageLevel.
			ChangePin( _stageLevelPin );
			_menuState = MENU_STATE.StageLevel;
			
			// Request: mark the ad Loaded and show a popup with no button. Loaded: show that popup
			// and the banner, falling back to the local ad panel if ShowBanner throws. Fail: show
			// the local ad panel and reset the state to None.
			if ( AdmobPlug.Get().State == AdmobPlug.STATE_ADMOB.Request )
			{
				AdmobPlug.Get().State = AdmobPlug.STATE_ADMOB.Loaded;
				Popup.SetNoButtonPopup( 350, Text.GetString( 998 ) );
			}
			else if ( AdmobPlug.Get().State == AdmobPlug.STATE_ADMOB.Loaded )
			{
				Popup.SetNoButtonPopup( 350, Text.GetString( 998 ) );
				try
				{
					AdmobPlug.Get().ShowBanner();
				}
				catch
				{
					SetLocalAdsShow();
				}
			}
			else if ( AdmobPlug.Get().State == AdmobPlug.STATE_ADMOB.Fail )
			{
				SetLocalAdsShow();
				AdmobPlug.Get().State = AdmobPlug.STATE_ADMOB.None;
			}
		}
		
		// Turns both carousels so the restored theme and character face front.
		SetPreSlide();
		
		// The battle flags are cleared only after CreateUI, so SetShopCharDesc inside it still
		// sees IsBattleScene when it passes !IsBattleScene to SetCharacterModel.
		Variable.IsBattleScene = false;
		Variable.IsBattleSuccess = false;
		
		InAppController.Get().Init( true );
	}
	
	/// <summary>
	/// Places each carousel so the saved index faces front. With 5 themes the step is -72 degrees,
	/// so theme 2 gives _Result.x = -144. UpdateSlideAngle then snaps the carousels and lays out
	/// the buttons.
	/// </summary>
	void SetPreSlide()
	{
		float angle;
		// The angle is negative because a slot faces front when the ring is turned back by that
		// slot's share of 360 degrees.
		angle = -360.0f / _themeButton.Length;
		_themeSlide._Result.x = _lastPlayTheme * angle;
		angle = -360.0f / _charButton.Length;
		_characterSlide._Result.x = _lastPlayChar * angle;
		UpdateSlideAngle();
	}

	/// <summary>
	/// Builds every panel once. All panels except the main one start inactive and appear only
	/// through ChangePin. Many entities are copied from earlier ones (back boards, the play button,
	/// the roll animation), so each source must be fully set up before it is copied.
	/// </summary>
	void CreateUI()
	{
		UIPin view;
		view = UIManager.CreateEntity<UIPin>( null, "centre_pin" );
		_curtain = UIManager.CreateEntity<UIImage>( view, "curtain" );
		_curtain._Texture = "white";
		_curtain._Position = new Vector3( 0, 0, -10 );
		_curtain._Size = new Vector3( 640, 1136 );
		_curtain._IsScreenBasePosition = true;
		_curtain._IsScreenBaseSize = true;
		_curtain._IsUseAlpha = true;
		// fade_out raises alpha from 0 to 1 over one second and then calls LoadBattleScene. This
		// is how SetSelectLevel ends up loading the battle.
		UIAnimation animation = UIManager.CreateUIAnimation( _curtain, "fade_out" );
		animation.Alpha.AddFrame( 0.0f, 0, 0, 0 );
		animation.Alpha.AddFrame( 1.0f, 1, 0, 0 );
		animation._WhenDoneType = UI_WHENDONE_TYPE.CallDelegate;
		animation._DoneDelegate = LoadBattleScene;
		// fade_in lowers alpha from 1 to 0 and deactivates the curtain when done, uncovering the
		// menu.
		animation = UIManager.CreateUIAnimation( _curtain, "fade_in" );
		animation.Alpha.AddFrame( 0.0f, 1, 0, 0 );
		animation.Alpha.AddFrame( 1.0f, 0, 0, 0 );
		animation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
		_curtain.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
		
		view = UIManager.CreateEntity<UIPin>( null, "bottom_right_pin" );
		view._Pivot = UI_PIVOT.BottomRight;
		
		// Animated spinner in the bottom-right corner: a 5 by 1 sprite sheet advanced every 0.025
		// seconds, faded together with the curtain.
		_loading = UIManager.CreateEntity<UISprite>( view, "loading" );
		_loading._Texture = "loading";
		_loading._Position = new Vector3( -10, 10, -10.1f );
		_loading._Size = new Vector3( 32, 64 );
		_loading._SpriteSize = new Vector2( 5, 1 );
		_loading._FrameInterval = 0.025f;
		_loading._IsUseAlpha = true;		
		_loading._IsAnimateSprite = true;		
		animation = UIManager.CreateUIAnimation( _loading, "fade_out" );
		animation.Alpha.AddFrame( 0.0f, 0, 0, 0 );
		animation.Alpha.AddFrame( 1.0f, 1, 0, 0 );
		animation = UIManager.CreateUIAnimation( _loading, "fade_in" );
		animation.Alpha.AddFrame( 0.0f, 1, 0, 0 );
		animation.Alpha.AddFrame( 1.0f, 0, 0, 0 );
		animation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
		_loading.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
	


		// Main
		_mainPin = UIManager.CreateEntity<UIPin>( null, "main_pin" );
		_mainPin._Pivot = UI_PIVOT.Bottom;
		_mainPin._IsScreenBasePosition = true;
		_mainPin._IsInheritPivot = false;
		_mainPin.SetActive( false );
		// Panel slide template: x goes 640, 320, 0 over 0.3 seconds while speed falls from 1 to
		// 0.05. ChangePin rewrites the x keys for sliding in or out, and the other panels copy
		// this animation.
		animation = UIManager.CreateUIAnimation( _mainPin, "menu_ani" );
		animation.Position.AddFrame( 0.0f, 640, UIVariable._InputViewHalf, 0 );
		animation.Position.AddFrame( 0.1f, 320, UIVariable._InputViewHalf, 0 );
		animation.Position.AddFrame( 0.3f, 000, UIVariable._InputViewHalf, 0 );
		animation.Speed.AddFrame( 0.0f, 1, 0, 0 );
		animation.Speed.AddFrame( 0.3f, 0.05f, 0, 0 );
		UIAnimation menuAnimation = animation;
		
		UIImage back = UIManager.CreateEntity<UIImage>( _mainPin, "back_main" );
		back._Texture = "back_board";
		// The back board spans the input view height and scales with the screen, so each panel
		// covers the menu area whatever the resolution.
		back._Size = new Vector2( 640, UIVariable._InputViewHeight );
		back._Colour = new Color( 0.4570312f, 0.4960937f, 0.4726562f );
		back._IsScreenBaseSize = true;
		back._IsAutoUpdate = false;
		
		UIImage backTop = UIManager.CreateEntity<UIImage>( _mainPin, "back_top_main" );
		backTop._Pivot = UI_PIVOT.Bottom;
		backTop._Texture = "back_board_top";
		backTop._Position = new Vector3( 0, 298 );
		backTop._Size = new Vector2( 640, 10 );
		backTop._Colour = new Color( 0.3570312f, 0.3960937f, 0.3726562f );
		backTop._IsScreenBasePosition = true;
		backTop._IsScreenBaseSize = true;
		backTop._IsUseAlpha = true;
		backTop._IsAutoUpdate = false;
		
		UIImage title = UIManager.CreateEntity<UIImage>( _mainPin, "title_main" );
		title._Texture = "game_logo";
		title._Position = new Vector3( 0, 580 );
		title._Size = new Vector2( 580, 488 );
		title._IsScreenBasePosition = true;
		title._IsUseAlpha = true;
		title._IsAutoUpdate = false;
		
		_mainPlayButton = UIManager.CreateEntity<UISprite>( _mainPin, "button_mainPlay" );
		_mainPlayButton._Texture = "main_menu_long_button";
		_mainPlayButton._Size = new Vector2( 620, 150 );
		_mainPlayButton._Position = new Vector3( 0, 210, -0.1f );
		_mainPlayButton._SpriteSize = new Vector2( 1, 11 );
		_mainPlayButton._SpriteIndex = 0;
		_mainPlayButton._IsButton = true;
		_mainPlayButton._IsUseAlpha = true;
		// Idle wobble: the z angle swings to -0.5 at t=1 and +0.5 at t=3, returning to 0 in
		// between, and loops forever. RandomiseRollAnimation later changes the swing and speeds
		// for each copy.
		animation = UIManager.CreateUIAnimation( _mainPlayButton, "roll_ani" );
		animation.Angles.AddFrame( 0, 0, 0, 0 );
		animation.Angles.AddFrame( 1, 0, 0, -0.5f );
		animation.Angles.AddFrame( 2, 0, 0, 0 );
		animation.Angles.AddFrame( 3, 0, 0, 0.5f );
		animation.Angles.AddFrame( 4, 0, 0, 0 );
		animation.Speed.AddFrame( 0, 3, 0, 0 );
		animation.Speed.AddFrame( 1, 0, 0, 0 );
		animation.Speed.AddFrame( 2, 3, 0, 0 );
		animation.Speed.AddFrame( 3, 0, 0, 0 );
		animation.Speed.AddFrame( 4, 3, 0, 0 );
		animation._WrapMode = UI_WRAP_MODE.Infinite;
		animation.Play( UI_PLAYBACK_TYPE.Play, 0 );
		UIAnimation rollAnimation = animation;
		
		// Copies of the play button keep its texture, sheet and roll animation and differ only in
		// position and sprite index.
		_mainShopButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, "button_mainShop" );
		_mainShopButton._Position = new Vector3( 0, 50, -0.1f );
		_mainShopButton._SpriteIndex = 1;
		
		_mainInfoButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, "button_mainInfo" );
		_mainInfoButton._Position = new Vector3( 0, -110, -0.1f );
		_mainInfoButton._SpriteIndex = 2;
		
		RandomiseRollAnimation( _mainShopButton );
		RandomiseRollAnimation( _mainInfoButton );
		
		UIPin bottomLeft = UIManager.CreateEntity<UIPin>( _mainPin, "bottom_left_pin" );
		bottomLeft._Pivot = UI_PIVOT.BottomLeft;
		// Sits at the bottom edge of the main pin, which is itself raised by half the input view
		// height.
		bottomLeft._Position.y = -UIVariable._InputViewHalf;
		UIStyledText version = UIManager.CreateEntity<UIStyledText>( bottomLeft, "version" );
		version._Text = Const.BUNDLE_VERSION;
		version._Position = new Vector3( 5, 0, -0.1f );
		version._Size = new Vector2( 0.5f, 0.5f );



		// Option
		_optionPin = UIManager.CreateEntity<UIPin>( null, "option_pin" );
		_optionPin._Pivot = UI_PIVOT.BottomRight;
		_optionPin._Position = new Vector3( 0, 0 );
		_optionPin._IsScreenBasePosition = true;
		// The option bar reuses the panel slide with every y key set to 0, keeping it pinned to
		// the bottom edge.
		animation = UIManager.CopyUIAnimation( _optionPin, menuAnimation, "option_ani" );
		animation.Position.GetFrame(0).Y = 0;
		animation.Position.GetFrame(1).Y = 0;
		animation.Position.GetFrame(2).Y = 0;
		animation.Play( UI_PLAYBACK_TYPE.Play, 0 );
		
		UIPin option2 = UIManager.CreateEntity<UIPin>( _optionPin, "option2_pin" );
		option2._Pivot = UI_PIVOT.BottomLeft;
		option2._Position = new Vector3( 0, 0 );
		option2._IsScreenBasePosition = true;
		option2.SetActive( true );
		
		_backButton = UIManager.CreateEntity<UISprite>( option2, "button_back" );
		_backButton._Texture = "main_menu_small_button";
		_backButton._Size = new Vector2( 90, 87 );
		_backButton._Position = new Vector3( 10, 10, -0.1f );
		_backButton._SpriteSize = new Vector2( 6, 1 );
		_backButton._SpriteIndex = 3;
		_backButton._IsButton = true;
		_backButton._IsUseAlpha = true;
		UIManager.CopyUIAnimation( _backButton, rollAnimation, "roll_ani" );
		
		// The right-side option buttons hang from _optionPin, spaced 100 units apart leftward from
		// x=-10. The back and save-reset buttons hang from option2 at the left.
		_effectButton = UIManager.CopyEntity<UISprite>( _backButton, _optionPin, "button_effect", true );
		_effectButton._Position = new Vector3( -10, 10, -0.1f );
		_effectButton._SpriteIndex = 2;
		
		_bgmButton = UIManager.CopyEntity<UISprite>( _effectButton, "button_bgm" );
		_bgmButton._Position = new Vector3( -110, 10, -0.1f );
		_bgmButton._SpriteIndex = 1;
		
		_homeButton = UIManager.CopyEntity<UISprite>( _effectButton, "button_home" );
		_homeButton._Position = new Vector3( -210, 10, -0.1f );
		_homeButton._SpriteIndex = 4;
	
		_everyPlayButton = UIManager.CopyEntity<UISprite>( _effectButton, "button_everyPlay" );
		_everyPlayButton._Position = new Vector3( -310, 10, -0.1f );
		_everyPlayButton._SpriteIndex = 5;
		_everyPlayButton._Colour = Color.white;

		_saveResetButton = UIManager.CopyEntity<UISprite>( _backButton, "button_saveReset" );
		_saveResetButton._Position = new Vector3( 110, 10, -0.1f );
		_saveResetButton._SpriteIndex = 0;
		
		// Tints the sound buttons from the current audio settings before the first frame.
		SetSoundButton();
		
		RandomiseRollAnimation( _backButton, 1.5f );
		RandomiseRollAnimation( _effectButton, 1.5f );
		RandomiseRollAnimation( _bgmButton, 1.5f );
		RandomiseRollAnimation( _homeButton, 1.5f );
		RandomiseRollAnimation( _everyPlayButton, 1.5f );
		RandomiseRollAnimation( _saveResetButton, 1.5f );
		// The save-reset button is created but left hidden.
		_saveResetButton.SetActive( false );


		// Theme
		_stageThemePin = UIManager.CreateEntity<UIPin>( null, "stageTheme_pin" );
		_stageThemePin._Pivot = UI_PIVOT.Bottom;
		_stageThemePin._Position = new Vector3( 0, UIVariable._InputViewHalf );
		_stageThemePin._IsScreenBasePosition = true;
		_stageThemePin._IsInheritPivot = false;
		_stageThemePin.SetActive( false );
		UIManager.CopyUIAnimation( _stageThemePin, menuAnimation, "stageTheme_ani" );

		// Each panel copies the main back board and top strip and only recolours them.
		UIImage back2 = UIManager.CopyEntity<UIImage>( back, _stageThemePin, "back_stageTheme", false );
		back2._Colour = new Color( 0.4296875f, 0.3515625f, 0.3515625f );
		UIImage backTop2 = UIManager.CopyEntity<UIImage>( backTop, _stageThemePin, "back_top_stageTheme", true );
		backTop2._Colour = new Color( 0.3296875f, 0.2515625f, 0.2515625f );

		UISprite imageRotate = UIManager.CreateEntity<UISprite>( _stageThemePin, "image_rotate" );
		imageRotate._Texture = "rotation";
		imageRotate._Position = new Vector3( 0, 135, -0.2f );
		imageRotate._Size = new Vector3( 208, 48 );
		imageRotate._SpriteSize = new Vector2( 1, 8 );
		imageRotate._IsAnimateSprite = true;
		imageRotate._IsUseAlpha = true;
		imageRotate._IsAutoUpdate = false;
		imageRotate._IsScreenBasePosition = true;
		UIManager.CopyUIAnimation( imageRotate, rollAnimation, "roll_ani" );
		RandomiseRollAnimation( imageRotate );

		// Five theme buttons over a 1 by 5 sheet, each starting locked until CheckShopLock runs.
		// Each copy takes the sprite index matching its slot.
		_themeButton = new BUTTON[5];
		_themeButton[0].Button = UIManager.CreateEntity<UISprite>( _stageThemePin, "button_theme_0" );
		_themeButton[0].Button._Texture = "theme";
		_themeButton[0].Button._Size = new Vector2( 300, 120 );
		_themeButton[0].Button._SpriteSize = new Vector2( 1, 5 ); 
		_themeButton[0].Button._SpriteIndex = 0;		
		_themeButton[0].Button._IsUseAlpha = true;
		_themeButton[0].Button._IsScreenBasePosition = true;
		_themeButton[0].IsLock = true;
		UIManager.CopyUIAnimation( _themeButton[0].Button, rollAnimation, "roll_ani" );
		RandomiseRollAnimation( _themeButton[0].Button );
		for ( int itr = 1; itr < _themeButton.Length; itr++ )
		{
			_themeButton[itr].Button = UIManager.CopyEntity<UISprite>( _themeButton[0].Button, "button_theme_" + itr );
			_themeButton[itr].Button._SpriteIndex = itr;
			_themeButton[itr].IsLock = true;
			RandomiseRollAnimation( _themeButton[itr].Button );
		}
		
		// Six character buttons over a 1 by 6 sheet, set up the same way as the theme buttons.
		_charButton = new BUTTON[6];
		_charButton[0].Button = UIManager.CreateEntity<UISprite>( _stageThemePin, "button_character_0" );
		_charButton[0].Button._Texture = "character";
		_charButton[0].Button._Size = new Vector2( 300, 120 );
		_charButton[0].Button._SpriteSize = new Vector2( 1, 6 );
		_charButton[0].Button._SpriteIndex = 0;
		_charButton[0].Button._IsScreenBasePosition = true;
		_charButton[0].Button._IsUseAlpha = true;
		_charButton[0].IsLock = true;
		UIManager.CopyUIAnimation( _charButton[0].Button, rollAnimation, "roll_ani" );
		RandomiseRollAnimation( _charButton[0].Button );
		for ( int itr = 1; itr < _charButton.Length; itr++ )
		{
			_charButton[itr].Button = UIManager.CopyEntity<UISprite>( _charButton[0].Button, "button_character_" + itr );
			_charButton[itr].Button._SpriteIndex = itr;
			_charButton[itr].IsLock = true;
			RandomiseRollAnimation( _charButton[itr].Button );
		}


		// Select button copied from the play button but reparented to the theme panel and given
		// sprite 9.
		_selectThemeButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, _stageThemePin, "button_stage_select", true );
		_selectThemeButton._Pivot = UI_PIVOT.Centre;
		_selectThemeButton._Position = new Vector3( 0, -110, -0.1f );
		_selectThemeButton._SpriteIndex = 9;
		RandomiseRollAnimation( _selectThemeButton, 0.3f );

		// Touch areas for the carousels: a drag inside _characterPad turns the characters, and a
		// drag inside _themePad turns the themes.
		_characterPad = UIManager.CreateEntity<UIBoard>( _stageThemePin, "character_pad" );
		_characterPad._Position = new Vector3( 0, 230, -0.1f );
		_characterPad._Size = new Vector2( 640, 115 );
		_characterPad._IsAutoUpdate = false;
		_characterPad._IsScreenBaseSize = true;
		_themePad = UIManager.CopyEntity<UIBoard>( _characterPad, _stageThemePin, "theme_pad", false );
		_themePad._Position = new Vector3( 0, 40, -0.1f );

		// Level
		_stageLevelPin = UIManager.CreateEntity<UIPin>( null, "stageLevel_pin" );
		_stageLevelPin._Pivot = UI_PIVOT.Bottom;
		_stageLevelPin._Position = new Vector3( 0, UIVariable._InputViewHalf );
		_stageLevelPin._IsScreenBasePosition = true;
		_stageLevelPin._IsInheritPivot = false;
		_stageLevelPin.SetActive( false );
		UIManager.CopyUIAnimation( _stageLevelPin, menuAnimation, "stageLevel_ani" );

		UIImage back3 = UIManager.CopyEntity<UIImage>( back2, _stageLevelPin, "back_stageLevel", false );
		back3._Colour = new Color( 0.3984375f, 0.4570312f, 0.4609375f );
		UIImage backTop3 = UIManager.CopyEntity<UIImage>( backTop, _stageLevelPin, "back_top_stageLevel", true );
		backTop3._Colour = new Color( 0.2984375f, 0.3570312f, 0.3609375f );

		// 4 by 4 level grid. centreXOffset is 3 * 148 * 0.5 = 222, so columns sit at x = -222,
		// -72, 78, 228 and rows at y = 180, 60, -60, -180. Labels read row * 4 + column + 1, from
		// 1 to 16.
		int xc = 4, yc = 4;
		int index = 0;
		float centreXOffset = ( xc - 1 ) * 148 * 0.5f;
		_stageLevelButton = new UISprite[16];
		for ( int itr2 = 0; itr2 < yc; ++itr2 )
		{
			float positionY = 180 + itr2 * -120;
			
			for ( int itr1 = 0; itr1 < xc; ++itr1 )
			{
				float positionX = -centreXOffset + itr1 * 150;
				_stageLevelButton[index] = UIManager.CreateEntity<UISprite>( _stageLevelPin, "button_stageLevel_" + index );
				_stageLevelButton[index]._Pivot = UI_PIVOT.Bottom;
				_stageLevelButton[index]._Texture = "level";
				_stageLevelButton[index]._SpriteSize = new Vector2( 2, 2 );
				_stageLevelButton[index]._Size = new Vector2( 140, 110 );
				_stageLevelButton[index]._Position = new Vector3( positionX, positionY, -0.1f );
				_stageLevelButton[index]._IsUseAlpha = true;
				_stageLevelButton[index]._IsScreenBasePosition = true;
				UIManager.CopyUIAnimation( _stageLevelButton[index], rollAnimation, "roll_ani" );
				RandomiseRollAnimation( _stageLevelButton[index], 1 );
				
				UIStyledText text = UIManager.CreateEntity<UIStyledText>( _stageLevelButton[index], "text_stageLevel_" + index );
				text._Pivot = UI_PIVOT.Centre;
				text._Text = ( itr2 * xc + itr1 + 1 ).ToString();
				text._Position = new Vector3( -10, -10, -0.1f );
				text._Size = new Vector3( 2, 0 );
				text._Alignment = TextAlignment.Center;
				
				index++;
			}
		}
		// The 16th button starts on sprite 1. CheckLevel overwrites the index for the themes it
		// has data for.
		_stageLevelButton[15]._SpriteIndex = 1;

		// Theme description at the top left and challenge record at the right. ChangePin fills and
		// shows them on the level panel.
		_stageLevelDescPin = UIManager.CreateEntity<UIPin>( _stageLevelPin, "stageLevelDesc_pin" );
		_stageLevelDescPin._Pivot = UI_PIVOT.TopLeft;
		_stageLevelDescPin._Position = new Vector3( 0, -UIVariable._InputViewHalf );
		_stageLevelDescPin._IsScreenBasePosition = true;
		_stageLevelDescPin._IsInheritPivot = false;
		_stageLevelDescPin.SetActive( false );
		_stageLevelDescText = UIManager.CreateEntity<UIStyledText>( _stageLevelDescPin, "text_stageLevelDesc" );
		_stageLevelDescText._Pivot = UI_PIVOT.TopLeft;
		_stageLevelDescText._Text = "_stageLevelDescText";
		_stageLevelDescText._Position = new Vector3( 20, -20 );
		_stageLevelDescText._IsScreenBasePosition = true;

		_stageLevelChallengePin = UIManager.CreateEntity<UIPin>( _stageLevelPin, "stageLevelChallenge_pin" );
		_stageLevelChallengePin._Pivot = UI_PIVOT.TopRight;
		_stageLevelChallengePin._Position = new Vector3( 0, -UIVariable._InputViewHalf );
		_stageLevelChallengePin._IsScreenBasePosition = true;
		_stageLevelChallengePin._IsInheritPivot = false;
		_stageLevelChallengePin.SetActive( false );
		_stageLevelChallengeText = UIManager.CreateEntity<UIStyledText>( _stageLevelChallengePin, "text_stageLevelChallenge" );
		_stageLevelChallengeText._Pivot = UI_PIVOT.BottomRight;
		_stageLevelChallengeText._Position = new Vector3( -20, -UIVariable._BattleViewHeight + 25 );
		_stageLevelChallengeText._Text = "_stageLevelChallengeText";
		_stageLevelChallengeText._Alignment = TextAlignment.Right;
		_stageLevelChallengeText._IsScreenBasePosition = true;
		
		// Shop
		_shopPin = UIManager.CreateEntity<UIPin>( null, "shop_pin" );
		_shopPin._Pivot = UI_PIVOT.Bottom;
		_shopPin._IsScreenBasePosition = true;
		_shopPin._IsInheritPivot = false;
		_shopPin.SetActive( false );
		UIManager.CopyUIAnimation( _shopPin, menuAnimation, "shop_ani" );
		UIImage back4 = UIManager.CopyEntity<UIImage>( back2, _shopPin, "back_shop", false );
		back4._Colour = new Color( 0.3789062f, 0.296875f, 0.3828125f );
		UIImage backTop4 = UIManager.CopyEntity<UIImage>( backTop, _shopPin, "back_top_shop", true );
		backTop4._Colour = new Color( 0.2789062f, 0.196875f, 0.2828125f );
		_shopCharButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, _shopPin, "button_shopChar", false );
		_shopCharButton._Position = new Vector3( 0, 210, -0.1f );
		_shopCharButton._SpriteIndex = 5;
		_shopThemeButton = UIManager.CopyEntity<UISprite>( _shopCharButton, "button_shopTheme" );
		_shopThemeButton._Position = new Vector3( 0, 50, -0.1f );
		_shopThemeButton._SpriteIndex = 6;
		RandomiseRollAnimation( _shopCharButton );
		RandomiseRollAnimation( _shopThemeButton );

		
		_shopCharPin = UIManager.CreateEntity<UIPin>( null, "shopChar_pin" );
		_shopCharPin._Pivot = UI_PIVOT.Bottom;
		_shopCharPin._IsScreenBasePosition = true;
		_shopCharPin._IsInheritPivot = false;
		_shopCharPin.SetActive( false );
		UIManager.CopyUIAnimation( _shopCharPin, menuAnimation, "shopChar_ani" );
		UIImage back5 = UIManager.CopyEntity<UIImage>( back2, _shopCharPin, "back_shopChar", false );
		back5._Colour = back4._Colour;
		UIImage backTop5 = UIManager.CopyEntity<UIImage>( backTop, _shopCharPin, "back_top_shopChar", true );
		backTop5._Colour = backTop4._Colour;
		_shopCharBuyButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, _shopCharPin, "button_shopCharBuy", false );
		_shopCharBuyButton._Position = new Vector3( 0, -110, -0.1f );
		_shopCharBuyButton._SpriteIndex = 8;
		RandomiseRollAnimation( _shopCharBuyButton );
		// Eight character tiles in a 4 by 2 grid. x = -225 + 150 * (i % 4) gives -225, -75, 75,
		// 225, and y = 210 - 160 * (i / 4) gives 210 or 50. Only tiles 1 to 5 get a price label.
		_shopCharType = new BUTTON[8];
		for ( int itr = 0; itr < _shopCharType.Length; itr++ )
		{
			float positionX = -225 + 150 * ( itr % 4 );
			float positionY = 210 + -( 160 * ( itr / 4 ) );
			// Tiles are copied from the back button to inherit its roll animation, then
			// retextured. Each entity name includes the CHARACTER_TYPE value for its index.
			_shopCharType[itr].Button = UIManager.CopyEntity<UISprite>( _backButton, _shopCharPin, "button_shopChar_" + (CHARACTER_TYPE)itr, true );
			_shopCharType[itr].Button._Pivot = UI_PIVOT.Centre;
			_shopCharType[itr].Button._Texture = "shop_char";
			_shopCharType[itr].Button._Size = new Vector2( 128, 128 );
			_shopCharType[itr].Button._Position = new Vector3( positionX, positionY, -0.1f );
			_shopCharType[itr].Button._SpriteSize = new Vector2( 4, 2 );
			_shopCharType[itr].Button._SpriteIndex = itr;
			_shopCharType[itr].Button._IsScreenBasePosition = true;
			_shopCharType[itr].Button._IsButton = true;
			_shopCharType[itr].IsLock = true;
			if ( itr > 0 && itr < 6 )
			{
				UIStyledText text = UIManager.CreateEntity<UIStyledText>( _shopCharType[itr].Button, "char_price" );
				text._Pivot = UI_PIVOT.Centre;
				text._Text = Text.GetString( 4999 );
				text._Position = new Vector3( 5, -40, -0.2f );
				text._Size = new Vector3( 0.8f, 0, 0 );
				text._Alignment = TextAlignment.Center;
			}
			RandomiseRollAnimation( _shopCharType[itr].Button, 1 );
		}
		
		_shopThemePin = UIManager.CreateEntity<UIPin>( null, "shopTheme_pin" );
		_shopThemePin._Pivot = UI_PIVOT.Bottom;
		_shopThemePin._IsScreenBasePosition = true;
		_shopThemePin._IsInheritPivot = false;
		_shopThemePin.SetActive( false );
		UIManager.CopyUIAnimation( _shopThemePin, menuAnimation, "shopTheme_ani" );
		UIImage back6 = UIManager.CopyEntity<UIImage>( back2, _shopThemePin, "back_shopTheme", false );
		back6._Colour = back4._Colour;
		UIImage backTop6 = UIManager.CopyEntity<UIImage>( backTop, _shopThemePin, "back_top_shopTheme", true );
		backTop6._Colour = backTop4._Colour;
		_shopThemeBuyButton = UIManager.CopyEntity<UISprite>( _shopCharBuyButton, _shopThemePin, "button_shopThemeBuy", false );
		// This copy starts its animation at a random point from 0 to 4.
		_shopThemeBuyButton.CurrentUIAnimation.Play( UnityEngine.Random.Range( 0, 4.0f ), UI_PLAYBACK_TYPE.Play );
		_shopThemeType = new BUTTON();
		// Theme pack tile copied from character tile 0, then retextured over a 2 by 1 sheet.
		_shopThemeType.Button = UIManager.CopyEntity<UISprite>( _shopCharType[0].Button, _shopThemePin, "button_shopTheme", false );
		_shopThemeType.Button._Texture = "shop_theme";
		_shopThemeType.Button._Size = new Vector2( 256, 256 );
		_shopThemeType.Button._Position = new Vector3( 0, 125 , -0.1f ) ;
		_shopThemeType.Button._SpriteSize = new Vector2( 2, 1 );
		_shopThemeType.Button._SpriteIndex = 0;
		_shopThemeType.IsLock = true;
		UIStyledText textPrice = UIManager.CreateEntity<UIStyledText>( _shopThemeType.Button, "theme_price" );
		textPrice._Pivot = UI_PIVOT.Centre;
		textPrice._Text = Text.GetString( 4999 );
		textPrice._Position = new Vector3( 65, -105, -0.2f );
		textPrice._Size = new Vector3( 0.8f, 0, 0 );
		textPrice._Alignment = TextAlignment.Center;
		_shopThemeBonusDesc = UIManager.CreateEntity<UIStyledText>( _shopThemePin, "text_themeBonusDesc" );
		_shopThemeBonusDesc._Alignment = TextAlignment.Center;
		_shopThemeBonusDesc._Position = new Vector3( 0, 355 );
		_shopThemeBonusDesc._IsScreenBasePosition = true;
		// The bonus text is updated immediately so it renders before the first frame.
		_shopThemeBonusDesc._Text = Text.GetString( 999 );
		_shopThemeBonusDesc.UpdateEntity( null );
		RandomiseRollAnimation( _shopThemeBuyButton );
		RandomiseRollAnimation( _shopThemeType.Button, 1 );
		// Description texts shared by the carousel and shop panels. ChangePin decides which of the
		// two is visible.
		_shopDescPin = UIManager.CreateEntity<UIPin>( null, "shopDesc_pin" );
		_shopDescPin._Pivot = UI_PIVOT.TopRight;
		_shopDescPin._IsScreenBasePosition = true;
		_shopCharDesc = UIManager.CreateEntity<UIStyledText>( _shopDescPin, "text_charDesc" );
		_shopCharDesc._Position = new Vector3( -20, -UIVariable._BattleViewHeight + 25 );
		_shopCharDesc._Pivot = UI_PIVOT.BottomRight;
		_shopCharDesc._Alignment = TextAlignment.Right;
		_shopCharDesc._IsScreenBasePosition = true;
		_shopThemeDesc = UIManager.CopyEntity<UIStyledText>( _shopCharDesc, "text_themeDesc" );
		_shopThemeDesc._Pivot = UI_PIVOT.TopLeft;
		_shopThemeDesc._Alignment = TextAlignment.Left;
		_shopThemeDesc._Position = new Vector3( -620, -20 );
		// Fills the descriptions for the restored selections. Because both caches start at -1,
		// this also reinitialises the battle logic and sets the character model.
		SetThemeDesc( _lastPlayTheme );
		SetShopCharDesc( _lastPlayChar );
		_shopDescPin.SetActive( false );

		
		// Info
		_infoPin = UIManager.CreateEntity<UIPin>( null, "info_pin" );
		_infoPin._Pivot = UI_PIVOT.Bottom;
		_infoPin._Position = new Vector3( 0, UIVariable._InputViewHalf );
		_infoPin._IsInheritPivot = false;
		_infoPin._IsScreenBasePosition = true;
		_infoPin.SetActive( false );
		UIManager.CopyUIAnimation( _infoPin, menuAnimation, "info_ani" );
		UIImage back7 = UIManager.CopyEntity<UIImage>( back2, _infoPin, "back_info", false );
		back7._Colour = new Color( 0.390625f, 0.390625f, 0.390625f );
		UIImage backTop7 = UIManager.CopyEntity<UIImage>( backTop, _infoPin, "back_top_info", true );
		backTop7._Colour = new Color( 0.290625f, 0.290625f, 0.290625f );
		_infoMoreButton = UIManager.CopyEntity<UISprite>( _mainPlayButton, _infoPin, "button_infoMore", false );
		_infoMoreButton._Position = new Vector3( 0, 210, -0.1f );
		_infoMoreButton._SpriteIndex = 3;
		_infoCreditButton = UIManager.CopyEntity<UISprite>( _infoMoreButton, "button_infoCredit" );
		_infoCreditButton._Position = new Vector3( 0, 50, -0.1f );
		_infoCreditButton._SpriteIndex = 4;
		// Third info button, a copy of the play button with sprite 10, which opens the second
		// credits text.
		_infoCreditButtonMore = UIManager.CopyEntity<UISprite>( _mainPlayButton, _infoPin, "button_infomation", false );
		_infoCreditButtonMore._Position = new Vector3( 0, -110, -0.1f );
		_infoCreditButtonMore._SpriteIndex = 10;
		RandomiseRollAnimation( _infoMoreButton );
		RandomiseRollAnimation( _infoCreditButton );
		RandomiseRollAnimation( _infoCreditButtonMore );
		_infoMorePin = UIManager.CreateEntity<UIPin>( null, "infoMore_pin" );
		_infoMorePin._Pivot = UI_PIVOT.Bottom;
		_infoMorePin._IsScreenBasePosition = true;
		_infoMorePin._IsInheritPivot = false;
		_infoMorePin.SetActive( false );
		UIManager.CopyUIAnimation( _infoMorePin, menuAnimation, "infoMore_ani" );
		UIImage back8 = UIManager.CopyEntity<UIImage>( back2, _infoMorePin, "back_infoMore", false );
		back8._Colour = new Color( 0.4273437f, 0.4273437f, 0.4273437f );
		UIImage backTop8 = UIManager.CopyEntity<UIImage>( backTop, _infoMorePin, "back_top_infoMore", true );
		backTop8._Colour = new Color( 0.3273437f, 0.3273437f, 0.3273437f );
		_infoMoreFlipDuck = UIManager.CreateEntity<UIImage>( _infoMorePin, "button_infoMoreFlipDuck" );
		_infoMoreFlipDuck._Texture = "more_game_filp_duck";
		_infoMoreFlipDuck._Size = new Vector2( 600, 470 );
		_infoMoreFlipDuck._Position = new Vector3( 4, 50, -0.1f );
		_infoMoreFlipDuck._IsButton = true;
		_infoMoreFlipDuck._IsUseAlpha = true;
		UIManager.CopyUIAnimation( _infoMoreFlipDuck, rollAnimation, "roll_ani" );
		RandomiseRollAnimation( _infoMoreFlipDuck );
		_infoCreditPin = UIManager.CreateEntity<UIPin>( null, "infoCredit_pin" );
		_infoCreditPin._Pivot = UI_PIVOT.Bottom;
		_infoCreditPin._IsScreenBasePosition = true;
		_infoCreditPin._IsInheritPivot = false;
		_infoCreditPin.SetActive( false );
		// The credits panel copies the slide template under the same name as the more-games panel.
		UIManager.CopyUIAnimation( _infoCreditPin, menuAnimation, "infoMore_ani" );
		UIImage back9 = UIManager.CopyEntity<UIImage>( back2, _infoCreditPin, "back_infoCredit", false );
		back9._Colour = new Color( 0.234375f, 0.234375f, 0.234375f );
		UIImage backTop9 = UIManager.CopyEntity<UIImage>( backTop, _infoCreditPin, "back_top_infoCredit", true );
		backTop9._Colour = new Color( 0.134375f, 0.134375f, 0.134375f );
		_infoCreditText = UIManager.CreateEntity<UIStyledText>( _infoCreditPin, "text_credit" );
		_infoCreditText._Position = new Vector3( 0, 50, -0.1f );
		_infoCreditText._Size = new Vector2( 0.75f, 0.75f );
		_infoCreditText._IsScreenBasePosition = true;
		_infoCreditText._Alignment = TextAlignment.Center;
		UIManager.CopyUIAnimation( _infoCreditText, rollAnimation, "roll_ani" );
		RandomiseRollAnimation( _infoCreditText );

	
		// LocalAds
		_localAdsPin = UIManager.CreateEntity<UIPin>( null, "localAds_pin" );
		_localAdsPin._Pivot = UI_PIVOT.Centre;
		_localAdsPin._IsScreenBasePosition = true;
		_localAdsPin._IsInheritPivot = false;
		_localAdsPin.SetActive( false );
		
		UIImage localAdsBack = UIManager.CreateEntity<UIImage>( _localAdsPin, "back_localAds" );
		localAdsBack._Colour = Color.black;
		localAdsBack._Size = new Vector2( 640, 1136 );
		localAdsBack._Position = new Vector3( 0, 0, -5 );
		localAdsBack._IsScreenBaseSize = true;
		localAdsBack._IsScreenBasePosition = true;
		
		_localAdsImg = UIManager.CreateEntity<UIImage>( _localAdsPin, "button_localAdsImg" );
		_localAdsImg._Texture = "more_game_filp_duck";
		_localAdsImg._Size = new Vector2( 600, 470 );
		_localAdsImg._Position = new Vector3( 0, 0, -5.1f );
		_localAdsImg._IsScreenBasePosition = true;
		_localAdsImg._IsButton = true;
		_localAdsImg._IsUseAlpha = true;

		_localAdsClose = UIManager.CopyEntity<UIImage>( _backButton, _localAdsPin, "button_localAdsClose", true );
		_localAdsClose._Pivot = UI_PIVOT.TopLeft;
		_localAdsClose._Texture = "popup_close";
		_localAdsClose._Position = new Vector3( -320, 568, -5.1f );
		_localAdsClose._IsScreenBasePosition = true;

		// Slides the main panel in and sets the option buttons for it. _prevPin is still null
		// here, so nothing slides out.
		ChangePin( _mainPin );
	}
	/// <summary>
	/// Reloads purchases and refreshes lock flags and gray or white tints. Theme 0 is always open,
	/// themes 1 and 2 follow the ThemePack01 purchase, and themes 3 and 4 keep the lock set in
	/// CreateUI. Each character's lock follows its purchase, and the six carousel characters copy
	/// the lock of the matching shop tile.
	/// </summary>
	void CheckShopLock()
	{
		ShopInfo.Load();
		_shopThemeType.IsLock = !ShopInfo.IsBuyItem( THEME_PACK.ThemePack01 );
		
		if ( _shopThemeType.IsLock )
			_shopThemeType.Button._Colour = Color.gray;
		else
			_shopThemeType.Button._Colour = Color.white;

		for ( int itr = 0; itr < 3; itr++ )
		{
			_themeButton[itr].IsLock = ( itr == 0 ) ? false : _shopThemeType.IsLock;
			
			if ( _themeButton[itr].IsLock )
				_themeButton[itr].Button._Colour = Color.gray;
			else
				_themeButton[itr].Button._Colour = Color.white;
		}

		for ( int itr = 0; itr < _shopCharType.Length; itr++ )
		{
			_shopCharType[itr].IsLock = !ShopInfo.IsBuyItem( (CHARACTER_TYPE)itr );
			
			if ( _shopCharType[itr].IsLock )
				_shopCharType[itr].Button._Colour = Color.gray;
			else
				_shopCharType[itr].Button._Colour = Color.white;
			
			// This runs after the tint above, so tiles 6 and 7 end up locked and untappable
			// whatever colour the purchase gave them.
			if ( itr >= 6 )
			{
				_shopCharType[itr].IsLock = true;
				_shopCharType[itr].Button._IsButton = false;
			}
			
			// _charButton has 6 entries against 8 shop tiles, so only the first six locks are
			// mirrored.
			if ( itr < _charButton.Length )
			{
				_charButton[itr].IsLock = _shopCharType[itr].IsLock;
				if ( _charButton[itr].IsLock )
					_charButton[itr].Button._Colour = Color.gray;
				else
					_charButton[itr].Button._Colour = Color.white;	
			}
		}
	}
	
	/// <summary>
	/// Reloads saved progress for every theme, then styles the 16 level buttons for the current
	/// _lastPlayTheme.
	/// </summary>
	void CheckLevel()
	{
		if ( _levelInfo == null )
		{
			_levelInfo = new LEVEL_INFO[3];
			for ( int i = 0; i < _levelInfo.Length; i++ )
				_levelInfo[i].Type = new int[16];
		}
		
		// Init LevelInfo
		for ( int itrTheme = 0; itrTheme < _levelInfo.Length; itrTheme++ )
		{
			// Keys take the form stage_Clear_level_{theme}_{level}, so theme 1 level 3 reads
			// stage_Clear_level_1_3. Levels never saved read 0.
			for ( int itrLevel = 0; itrLevel < _levelInfo[itrTheme].Type.Length; itrLevel++ )
				_levelInfo[itrTheme].Type[itrLevel] = PlayerPrefsCrypt.GetInt( "stage_Clear_level_" + itrTheme + "_" + itrLevel, 0 );
				
			// Level 1 always holds at least 1, and the last level is forced to 4 so it always
			// shows the last sprite in the sheet.
			if ( _levelInfo[itrTheme].Type[0] < 1 )
				_levelInfo[itrTheme].Type[0] = 1;
			
			_levelInfo[itrTheme].Type[15] = 4;
			
			_levelInfo[itrTheme].LastClearLevel = PlayerPrefsCrypt.GetInt( "stage_lastClear_level_" + itrTheme, 0 );
			
			_levelInfo[itrTheme].ChallengeData.Play = PlayerPrefsCrypt.GetInt( "challenge_play_" + itrTheme, 0 );
			_levelInfo[itrTheme].ChallengeData.Kill = PlayerPrefsCrypt.GetInt( "challenge_kill_" + itrTheme, 0 );
			_levelInfo[itrTheme].ChallengeData.BestScore = PlayerPrefsCrypt.GetInt( "challenge_score_" + itrTheme, 0 );
			_levelInfo[itrTheme].ChallengeData.BestTime = PlayerPrefsCrypt.GetFloat( "challenge_time_" + itrTheme, 0 );
		}

		
		// Only three themes have level data. For themes 3 and 4 the buttons keep whatever look
		// they had before.
		if ( _levelInfo.Length <= _lastPlayTheme )
			return;
		
		for ( int itr = 0; itr < _stageLevelButton.Length; itr++ )
		{
			int index = 0;
			// Maps the stored value to a sprite in the 2 by 2 sheet: 0 and 1 use sprite 0, and 2,
			// 3, 4 use sprites 1, 2, 3. Any other value falls back to 0.
			switch ( _levelInfo[_lastPlayTheme].Type[itr] )
			{
				case 0:
				case 1:
						index = 0;
						break;
				case 2:
						index = 1;
						break;
				case 3:
						index = 2;
						break;
				case 4:
						index = 3;
						break;
			}
			_stageLevelButton[itr]._SpriteIndex = index;
			
			// A button is playable up to and including LastClearLevel. With LastClearLevel 2,
			// buttons 0, 1 and 2 are white and tappable and the rest are gray.
			if ( itr < _levelInfo[_lastPlayTheme].LastClearLevel + 1 )
			{
				_stageLevelButton[itr]._Colour = Color.white;
				_stageLevelButton[itr]._IsButton = true;
			}
			else
			{
				_stageLevelButton[itr]._Colour = Color.gray;
				_stageLevelButton[itr]._IsButton = false;
			}
		}
	}
	
	/// <summary>
	/// Writes zero to every saved selection, level value and challenge record, resets purchases,
	/// then reruns CheckShopLock and CheckLevel so the buttons match the cleared data. The
	/// in-memory selection fields are not changed here.
	/// </summary>
	void SaveDataReset()
	{
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_theme", 0 );
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_level", 0 );
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_char", 0 );
		for ( int itrTheme = 0; itrTheme < _levelInfo.Length; itrTheme++ )
		{
			for ( int itrLevel = 0; itrLevel < _levelInfo[itrTheme].Type.Length; itrLevel++ )
				PlayerPrefsCrypt.SetInt( "stage_Clear_level_" + itrTheme + "_" + itrLevel, 0 );
			
			_levelInfo[itrTheme].Type[0] = 1;				
			_levelInfo[itrTheme].Type[15] = 4;	

			PlayerPrefsCrypt.SetInt( "stage_lastClear_level_" + itrTheme, 0 );
			PlayerPrefsCrypt.SetInt( "challenge_play_" + itrTheme, 0 );
			PlayerPrefsCrypt.SetInt( "challenge_kill_" + itrTheme, 0 );
			PlayerPrefsCrypt.SetInt( "challenge_score_" + itrTheme, 0 );
			PlayerPrefsCrypt.SetFloat( "challenge_time_" + itrTheme, 0 );
		}
		
		ShopInfo.Reset();
		CheckShopLock();
		CheckLevel();
	}
	
	/// <summary>
	/// White means the sound is on and gray means off. This is called after every toggle.
	/// </summary>
	void SetSoundButton()
	{
		if ( Audio.IsTurnUpMusic )
			_bgmButton._Colour = Color.white;
		else
			_bgmButton._Colour = Color.gray;
		
		if ( Audio.IsTurnUpEffect )
			_effectButton._Colour = Color.white;
		else
			_effectButton._Colour = Color.gray;
	}

	/// <summary>
	/// Switches panels. The current panel slides from 0 to -640 and deactivates when its animation
	/// ends; the new one slides from 640 to 0 and stays active. It also copies _prevState into
	/// _menuState, so callers moving forward set _menuState afterwards. The rest picks the option
	/// buttons and description panels for the new panel.
	/// </summary>
	void ChangePin( UIPin pin )
	{
		_prevPin = _nowPin;
		_nowPin = pin;
		
		_menuState = _prevState;
		
		if ( _prevPin != null )
		{
			// The x keys are rewritten on every call because the same animation serves for sliding
			// in and for sliding out.
			_prevPin.CurrentUIAnimation.Position.GetFrame( 0 ).X = 0;
			_prevPin.CurrentUIAnimation.Position.GetFrame( 1 ).X = -320;
			_prevPin.CurrentUIAnimation.Position.GetFrame( 2 ).X = -640;
			_prevPin.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
			_prevPin.CurrentUIAnimation._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
		}
		
		if ( _nowPin != null )
		{
			pin.CurrentUIAnimation.Position.GetFrame( 0 ).X = 640;
			pin.CurrentUIAnimation.Position.GetFrame( 1 ).X = 320;
			pin.CurrentUIAnimation.Position.GetFrame( 2 ).X = 0;
			_nowPin.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
			_nowPin.CurrentUIAnimation._WhenDoneType = UI_WHENDONE_TYPE.None;
			_nowPin.SetActive( true );
		}
		
		// 옵션버튼
		_shopDescPin.SetActive( false );
		// 메인화면
		if ( _nowPin == _mainPin )
		{
			// The main panel shows home and the Everyplay button (only where supported) and hides
			// back. Every other panel shows back instead.
			_everyPlayButton.SetActive( Everyplay.IsSupported() );
			_homeButton.SetActive( true );
			_backButton.SetActive( false );
			_bgmButton.SetActive( true );
			_effectButton.SetActive( true );
		}
		// 나머지
		else
		{
			_everyPlayButton.SetActive( false );
			_homeButton.SetActive( false );
			_backButton.SetActive( true );
			_bgmButton.SetActive( true );
			_effectButton.SetActive( true );
		}
		
		// 테마선택
		
		if ( _nowPin == _stageThemePin )
		{
			// Entering the theme carousel re-aligns it to the saved selections and shows both
			// descriptions.
			SetPreSlide();
			SetThemeDesc( _lastPlayTheme );
			_shopCharDesc.SetActive( true );
			_shopThemeDesc.SetActive( true );
			_shopDescPin.SetActive( true );
		}
		// 레벨선택
		else if ( _nowPin == _stageLevelPin )
		{
			// The description string id is 250 plus the theme, so theme 2 uses 252.
			_stageLevelDescText._Text = Text.GetString( 250 + _lastPlayTheme );
			_stageLevelDescText.UpdateEntity( null );
			_stageLevelDescPin.SetActive( true );
			// The challenge record appears only when LastClearLevel is 15, when all 16 buttons are
			// open. BestTime prints with three decimals, so 12.3456 shows as 12.346.
			if ( _levelInfo[_lastPlayTheme].LastClearLevel == 15 )
			{
				_stageLevelChallengeText._Text = string.Format( "Challenge Record<w>Play:{0}<w>Kill:{1}<w>BestScore:{2}<w>BestTime:{3:0.000}s", _levelInfo[_lastPlayTheme].ChallengeData.Play, _levelInfo[_lastPlayTheme].ChallengeData.Kill, _levelInfo[_lastPlayTheme].ChallengeData.BestScore, _levelInfo[_lastPlayTheme].ChallengeData.BestTime );
				_stageLevelChallengeText.UpdateEntity( null );
				_stageLevelChallengePin.SetActive( true );
			}
			else
				_stageLevelChallengePin.SetActive( false );
		}
		
		// 상점
		else if ( _nowPin == _shopCharPin )
		{
			// The character shop shows only the character description.
			_shopCharDesc.SetActive( true );
			_shopThemeDesc.SetActive( false );
			_shopDescPin.SetActive( true );
		}
		else if ( _nowPin == _shopThemePin )
		{
			// The theme shop shows the description panel with both texts hidden.
			_shopCharDesc.SetActive( false );
			_shopThemeDesc.SetActive( false );
			_shopDescPin.SetActive( true );
		}
		

		// Entering any of the three shop panels calls InAppController Init with false.
		if ( ( _nowPin == _shopPin || _nowPin == _shopCharPin || _nowPin == _shopThemePin ) )
			InAppController.Get().Init( false );
			
	}

	/// <summary>
	/// Input is read first. Any completed tap then plays a click, or a back sound for the back
	/// button.
	/// </summary>
	void Update()
	{
		Controller.GetControl();
		UIManager.UpdateTouch();
		
		if ( UIManager.CheckDownUp() )
		{
			if ( UIManager.UppedEntity == _backButton )
				Audio.PlayEffect( AUDIO_EFFECT.Back );
			else
				Audio.PlayEffect( AUDIO_EFFECT.Click );
		}
		
		// An open popup takes all input. Otherwise the handler for the current state runs,
		// followed by the option bar.
		if ( Popup.CheckActive() )
		{
			ControlPopup();
		}
		else
		{
			switch ( _menuState )
			{
				case MENU_STATE.Main:
					ControlMain();
					break;
	
				case MENU_STATE.StageTheme:
					ControlStageTheme();
					// The carousels advance and snap only while the theme panel is the active
					// state.
					UpdateSlideAngle();
					break;
	
				case MENU_STATE.StageLevel:
					ControlStageLevel();
					break;
	
				case MENU_STATE.Shop:
				case MENU_STATE.ShopChar:
				case MENU_STATE.ShopTheme:
					ControlShop();
					break;
	
				case MENU_STATE.Info:	
					ControlInfo();
					break;
					
				// Returns early so the option bar stays inert while the local ad covers the
				// screen.
				case MENU_STATE.LocalAds:
					ControlLocalAds();
					return;
			}
			ControlOption();
		}
	}
	
	/// <summary>
	/// Acts on the popup answer according to its event. OK on a lock popup opens the matching shop
	/// panel; on the level popup, OK starts Normal and Cancel starts Hard. Other answers and events
	/// do nothing.
	/// </summary>
	void ControlPopup()
	{
		switch ( Popup.GetControl() )
		{
			case POPUP_STATE.Ok:
			{
				switch ( Popup.Event )
				{
					case POPUP_EVENT.MainStageShopTouch:
					{
						ChangePin( _shopPin );
						_menuState = MENU_STATE.Shop;
						break;
					}
					case POPUP_EVENT.MainStageCharTouch:
					{
						ChangePin( _shopCharPin );
						_menuState = MENU_STATE.ShopChar;
						break;
					}
					case POPUP_EVENT.MainStageThemeTouch:
					{
						ChangePin( _shopThemePin );
						_menuState = MENU_STATE.ShopTheme;
						break;
					}
					
					case POPUP_EVENT.MainStageLevelSelect:
					{
						SetSelectLevel( LEVEL_DIFFICULTY.Normal );
						break;
					}
				}
				break;
			}
			
			case POPUP_STATE.Cancle:
			{
				switch ( Popup.Event )
				{
					case POPUP_EVENT.MainStageLevelSelect:
					{
						SetSelectLevel( LEVEL_DIFFICULTY.Hard );
						break;
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Option bar handler, run after every panel handler except the local ad.
	/// </summary>
	void ControlOption()
	{
		if ( UIManager.CheckDownUp() == false )
			return;

		if ( UIManager.UppedEntity == _homeButton )
			Application.OpenURL( "http://studio.example" );
		else if ( UIManager.UppedEntity == _everyPlayButton )
		{
			if ( Everyplay.IsSupported() == false )
				Popup.SetOkPopup( 350, Text.GetString( 5002 ), POPUP_EVENT.None );
			else
				Everyplay.Show();
		}		
		else if ( UIManager.UppedEntity == _backButton )
		{
			// Back targets by panel: the theme carousel, shop and info go to main; level goes to
			// the carousel; the two shop sub-panels go to the shop; more-games and credits go to
			// info. Setting _prevState before ChangePin is what gives _menuState its new value.
			if ( _nowPin == _stageThemePin
				|| _nowPin == _shopPin
				|| _nowPin == _infoPin )
			{
				_prevPin = _mainPin;
				_prevState = MENU_STATE.Main;
			}
			else if ( _nowPin == _stageLevelPin )
			{
				_prevPin = _stageThemePin;
				_prevState = MENU_STATE.StageTheme;
			}
			else if ( _nowPin == _shopCharPin
					|| _nowPin == _shopThemePin )
			{
				_prevPin = _shopPin;
				_prevState = MENU_STATE.Shop;
			}
			else if ( _nowPin == _infoMorePin
					|| _nowPin == _infoCreditPin )
			{
				_prevPin = _infoPin;
				_prevState = MENU_STATE.Info;
			}
			
			// ChangePin receives the target pin as an argument before it overwrites _prevPin with
			// the panel being left.
			ChangePin( _prevPin );
		}
		else if ( UIManager.UppedEntity == _effectButton )
		{
			// Flips the setting and re-tints both sound buttons.
			Audio.TurnEffect( !Audio.IsTurnUpEffect );
			SetSoundButton();
		}
		else if ( UIManager.UppedEntity == _bgmButton )
		{
			Audio.TurnMusic( !Audio.IsTurnUpMusic );
			SetSoundButton();
		}
		else if ( UIManager.UppedEntity == _saveResetButton )
		{
			SaveDataReset();
		}
	}
	
	/// <summary>
	/// Each main button opens its panel. _menuState is set after ChangePin, which would otherwise
	/// leave the old _prevState there.
	/// </summary>
	void ControlMain()
	{
		if ( UIManager.CheckDownUp() == false )
			return;
		
		if ( UIManager.UppedEntity == _mainPlayButton )
		{
			ChangePin( _stageThemePin );
			_menuState = MENU_STATE.StageTheme;
		}
		else if ( UIManager.UppedEntity == _mainShopButton )
		{
			ChangePin( _shopPin );
			_menuState = MENU_STATE.Shop;
		}
		else if ( UIManager.UppedEntity == _mainInfoButton )
		{
			ChangePin( _infoPin );
			_menuState = MENU_STATE.Info;
		}
	}

	/// <summary>
	/// Carousel input. Down and Hold restart the slide under the finger. Move drags whichever pad
	/// contains the point and then clears the touch so the drag is not treated as a tap. Up with a
	/// completed tap checks the select button.
	/// </summary>
	void ControlStageTheme()
	{
		switch ( Controller.State )
		{
		case ControllerState.Down:
			ResetSlide();
			break;
			
		case ControllerState.Hold:
			ResetSlide();
			break;
			
		case ControllerState.Move:
			Vector2 point = Controller.GetPoint();
			if ( UIManager.CheckInOut( _themePad, point ) == true )
				_themeSlide.Slide( point, false );
			else if ( UIManager.CheckInOut( _characterPad, point ) == true )
				_characterSlide.Slide( point, false );
			else
				break;
			UIManager.ResetTouch();
			break;
			
		case ControllerState.Up:
			if ( UIManager.CheckDownUp() == false )
				break;
			
			if ( UIManager.UppedEntity == _selectThemeButton )
			{
				// Checks run in order: character and theme both locked opens the general shop, a
				// locked character opens the character shop, and a locked theme opens the theme
				// shop. Themes 3 and above show a plain notice; only then does play continue. The
				// < 3 tests keep themes 3 and 4 out of the lock popups.
				if ( _charButton[_lastPlayChar].IsLock
					&& _lastPlayTheme < 3 && _themeButton[_lastPlayTheme].IsLock )
					Popup.SetOkCanclePopup( 402.5f, Text.GetString( 1000 ), POPUP_EVENT.MainStageShopTouch );
				else if ( _charButton[_lastPlayChar].IsLock )
					Popup.SetOkCanclePopup( 402.5f, Text.GetString( 1000 ), POPUP_EVENT.MainStageCharTouch );
				else if ( _lastPlayTheme < 3 && _themeButton[_lastPlayTheme].IsLock )
					Popup.SetOkCanclePopup( 402.5f, Text.GetString( 1000 ), POPUP_EVENT.MainStageThemeTouch );
				else if ( _lastPlayTheme >= 3 )
					Popup.SetOkPopup( 350, Text.GetString( 997 ), POPUP_EVENT.None );
				else
				{
					// Reloads level data so the grid reflects the theme just chosen.
					CheckLevel();
					
					ChangePin( _stageLevelPin );
					_menuState = MENU_STATE.StageLevel;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Finds the tapped level button. Levels 1 to 15 open the difficulty popup with that level's
	/// stored value, and the 16th starts at Hard directly.
	/// </summary>
	void ControlStageLevel()
	{
		if ( UIManager.CheckDownUp() == false )
			return;
		
		for ( int itr = 0; itr < _stageLevelButton.Length; itr++ )
		{
			if ( UIManager.UppedEntity == _stageLevelButton[itr] )
			{
				_lastPlayLevel = itr;
				int level = _lastPlayLevel + 1;
				if ( level < 16 )
    			{
   					Popup.SetDifficultyPopup( 350, "Level : " + level + "<w><w>" + Text.GetString( 996 ), _levelInfo[_lastPlayTheme].Type[_lastPlayLevel] );
				}
				else
				{
						SetSelectLevel( LEVEL_DIFFICULTY.Hard );
				}
				return;
			}
		}
	}
	
	/// <summary>
	/// Saves the selection so the next menu load can restore it and stores the difficulty in
	/// Variable. It then turns off the scripts on this object and starts the curtain and loading
	/// fades; the curtain's fade_out then calls LoadBattleScene.
	/// </summary>
	void SetSelectLevel( LEVEL_DIFFICULTY difficulty )
	{
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_theme", _lastPlayTheme );
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_level", _lastPlayLevel );
		PlayerPrefsCrypt.SetInt( "stage_lastPlay_char", _lastPlayChar );
		
		Variable.LevelDifficulty = difficulty;
		
		Script.EnableScripts( gameObject, false );
		_curtain.ChangeAnimation( "fade_out" );
		_loading.ChangeAnimation( "fade_out" );
		_curtain.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
		_loading.CurrentUIAnimation.Play( UI_PLAYBACK_TYPE.Play, 0 );
		
		// Hides the banner before leaving the menu.
		AdmobPlug.Get().HideBanner();
	}

    /// <summary>
    /// Sets the theme description to string 200 plus the theme and reinitialises the battle logic
    /// from the saved theme, level and character fields. This happens only when the theme differs
    /// from the cached one, so calls every frame do no extra work.
    /// </summary>
    void SetThemeDesc( int themeNo )
    {
        if( _slideSelectTheme != themeNo )
        {
            _shopThemeDesc._Text = Text.GetString( 200 + themeNo );
            _shopThemeDesc.UpdateEntity( null );  
            _battleLogic.Init( _lastPlayTheme, _lastPlayLevel, (CHARACTER_TYPE)_lastPlayChar , this);
        }
        _slideSelectTheme = themeNo;
    }
    
    /// <summary>
    /// Same caching for characters: string 100 plus the character, and the battle logic swaps the
    /// character model.
    /// </summary>
    void SetShopCharDesc( int charNo )
    {
        if( _slideSelectChar != charNo )
        {
            _shopCharDesc._Text = Text.GetString( 100 + charNo );
            _shopCharDesc.UpdateEntity( null );
            _battleLogic.SetCharacterModel( (CHARACTER_TYPE)charNo,  !Variable.IsBattleScene );
        }
        _slideSelectChar = charNo;
    }


	/// <summary>
	/// Shared handler for the shop and both shop sub-panels. Sub-panel buttons return at once. Each
	/// buy button shows a notice when the item has no shop entry or is already bought; otherwise it
	/// requests the purchase by product ID.
	/// </summary>
	void ControlShop()
	{
		if ( UIManager.CheckDownUp() == false )
			return;
		
		if ( UIManager.UppedEntity == _shopCharButton )
		{
			ChangePin( _shopCharPin );
			_menuState = MENU_STATE.ShopChar;
			return;
		}
		else if ( UIManager.UppedEntity == _shopThemeButton )
		{
			ChangePin( _shopThemePin );
			_menuState = MENU_STATE.ShopTheme;
			return;
		}
		else if ( UIManager.UppedEntity == _shopRestoreButton )
		{
			InAppController.Get().ReqRestoreTransactions();
			return;
		}
		
		if ( UIManager.UppedEntity == _shopCharBuyButton )
		{
			// The character bought is _lastPlayChar, which tapping a character tile sets.
			ShopInfo.ItemInfo info = ShopInfo.GetItem( (CHARACTER_TYPE)_lastPlayChar );
			if ( info == null || info.IsBuy == true )
			{
                Popup.SetOkPopup( 350, Text.GetString( 1012 ), POPUP_EVENT.None );
			}
			else
			{
				string productID = info.ProductID;
				InAppController.Get().ReqBuyItem( productID );
			}
			return;
		}
		else if ( UIManager.UppedEntity == _shopThemeBuyButton )
		{
			ShopInfo.ItemInfo info = ShopInfo.GetItem( THEME_PACK.ThemePack01 );
			if ( info == null || info.IsBuy == true )
			{
                Popup.SetOkPopup( 350, Text.GetString( 1012 ), POPUP_EVENT.None );
			}
			else
			{
				string productID = info.ProductID;
				InAppController.Get().ReqBuyItem( productID );
			}
			return;
		}
		else if ( UIManager.UppedEntity == _shopThemeType.Button )
		{
			return;
		}
		
		// Tapping a character tile selects it even when locked, updating the description and model
		// so it can then be bought.
		for ( int itr = 0; itr < _shopCharType.Length; itr++ )
		{
			if ( UIManager.UppedEntity == _shopCharType[itr].Button )
			{
				_lastPlayChar = itr;
				SetShopCharDesc( itr );
				return;
			}
		}
	}
	
	/// <summary>
	/// Info handler. The sub-panels keep the Info state, so this same handler serves them, and back
	/// returns to the info panel.
	/// </summary>
	void ControlInfo()
	{
		if ( UIManager.CheckDownUp() == false )
			return;
		
		if ( UIManager.UppedEntity == _infoMoreButton )
		{
			ChangePin( _infoMorePin );
			_menuState = MENU_STATE.Info;
		}
		else if ( UIManager.UppedEntity == _infoCreditButton )
		{
			SetCreditText( 0 );
			ChangePin( _infoCreditPin );
			_menuState = MENU_STATE.Info;
		}
		else if ( UIManager.UppedEntity == _infoMoreFlipDuck )
		{
			FlipDuckLink();
		}
		else if ( UIManager.UppedEntity == _infoCreditButtonMore )
		{
			SetCreditText( 1 );
			ChangePin( _infoCreditPin );
			_menuState = MENU_STATE.Info;
		}
	}
	
	/// <summary>
	/// Index 0 selects the first credits text; any other value selects the second.
	/// </summary>
	void SetCreditText( int index )
	{
		if ( index == 0 )
			_infoCreditText._Text = "Directed by Daniel Ross<w><w>Programmed by<w>Daniel Ross, Owen Hale<w><w>Art by Owen Hale<w><w>English Translated by Mira Holt<w><w>Original music by R.Lane<w><w>CastleOfDuck<w>(C) 2014 ixraLor. All rights Reserved.";
		else
			_infoCreditText._Text = "ixraLor<w>mail : contact@studio.example<w>twitter : @ExampleStudioGames<w><w>Uses NanumBarunGothic.<w>Copyright (c) 2010, NAVER Corporation<w>http://www.nhncorp.com";
	}
	
	/// <summary>
	/// Opens a store page for the running platform; on other platforms it does nothing. The Android
	/// call is wrapped so that an exception is swallowed.
	/// </summary>
	void FlipDuckLink()
	{
		switch ( Application.platform )
		{
			case RuntimePlatform.IPhonePlayer:
				Application.OpenURL( "https://itunes.apple.com/kr/app/flipflipduck/idYOUR_APP_STORE_ID" );
				break;
			
			case RuntimePlatform.Android:
				try
				{
					Application.OpenURL( "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID" );
				}
				catch
				{
				}
				break;
		}
	}

	/// <summary>
	/// Advances both carousels, then snaps them. The slot angle is 360 / count: 72 degrees for 5
	/// themes and 60 for 6 characters.
	/// </summary>
	void UpdateSlideAngle()
	{
		_themeSlide.Update();
		_characterSlide.Update();
		
		float themeAngle = 360.0f / _themeButton.Length;
		float charAngle = 360.0f / _charButton.Length;
		
		switch ( Controller.State )
		{
		// In the Down state both carousels snap, the descriptions and battle model follow the
		// selection, and the scenery switches theme.
		case ControllerState.Down:
			_lastPlayTheme = PullSlide( _themeSlide, _themeButton, themeAngle );
			_lastPlayChar = PullSlide( _characterSlide, _charButton, charAngle );
            SetThemeDesc( _lastPlayTheme );
            SetShopCharDesc( _lastPlayChar );
			
            SceneryManager.ChangeTheme( _lastPlayTheme ); 
			break;
			
		case ControllerState.Up:
			break;
			
		// In other states, only a carousel whose pad is not under the point snaps, so the one
		// being dragged follows the finger freely. Up changes nothing.
		default:
			Vector2 point = Controller.GetPoint();
			if ( UIManager.CheckInOut( _themePad, point ) == false )
				_lastPlayTheme = PullSlide( _themeSlide, _themeButton, themeAngle );
			if ( UIManager.CheckInOut( _characterPad, point ) == false )
				_lastPlayChar = PullSlide( _characterSlide, _charButton, charAngle );
			break;
		}
		
		// Heights 50 and 240 put the theme ring lower and the character ring higher.
		RotateSlide( _themeSlide, _themeButton, themeAngle, 50 );
		RotateSlide( _characterSlide, _charButton, charAngle, 240 );
	}
	
	/// <summary>
	/// Returns the slot facing front and, once the carousel's force is below 3, eases its angle
	/// toward that slot at 15 times the frame time. With 72-degree slots and _Result.x = -144, the
	/// offset is -108, index is floor(-1.5) = -2, and the result is 2 % 5 = 2.
	/// </summary>
	int PullSlide( UISlide slide, BUTTON[] sprites, float pieceAngle )
	{
		float index = Mathf.Floor( GetOffset( slide, pieceAngle ) / pieceAngle );
		if ( Mathf.Abs( slide.Force.x ) < 3 )
			slide._Result.x = Mathf.LerpAngle( slide._Result.x, index * pieceAngle, Time.deltaTime * 15 );
		
		// After GetOffset's correction the offset normally lies between -360 and 0, so index runs
		// from -5 to 0. Negating it and taking the modulo maps 5 back to 0.
		return (int)Mathf.Floor( index * -1 % sprites.Length );
	}
	
	/// <summary>
	/// Shifts the angle by half a slot so each slot owns the range centred on it. When the offset
	/// leaves -360..0 it wraps both the offset and the stored angle by 360. With _Result.x = 10 and
	/// 72-degree slots the offset is 46, wrapped to -314, and _Result.x becomes -350, which selects
	/// slot 0.
	/// </summary>
	float GetOffset( UISlide slide, float pieceAngle )
	{
		float offset = pieceAngle * 0.5f + slide._Result.x;
		if ( offset > 0 )
		{
			offset -= 360;
			slide._Result.x -= 360;
		}
		else if ( offset < -360 )
		{
			offset += 360;
			slide._Result.x += 360;
		}
		return offset;
	}
	
	/// <summary>
	/// Restarts the slide of whichever pad contains the touch point, so a new drag starts from the
	/// finger position.
	/// </summary>
	void ResetSlide()
	{
		Vector2 point = Controller.GetPoint();
		if ( UIManager.CheckInOut( _themePad, point ) )
			_themeSlide.Reset( point );
		else if ( UIManager.CheckInOut( _characterPad, point ) )
			_characterSlide.Reset( point );
	}
	
	/// <summary>
	/// Lays the buttons on a tilted ring, with slot i at pieceAngle * i + _Result.x degrees. x =
	/// 190 sin, y = height - 10 cos, z runs from -0.15 at the front to -0.05 at the back, and scale
	/// from 1.0 to 0.5. With _Result.x = -144 and 72-degree slots, slot 2 sits at 0 degrees: x 0, y
	/// height - 10, full scale.
	/// </summary>
	void RotateSlide( UISlide slide, BUTTON[] sprites, float pieceAngle, float height )
	{
		for ( int itr = 0; itr < sprites.Length; itr++ )
		{	
			float angle = Mathf.Deg2Rad * ( pieceAngle * itr + slide._Result.x );
			float cos = Mathf.Cos( angle );
			sprites[itr].Button._Position.x = Mathf.Sin( angle ) * 190;
			sprites[itr].Button._Position.y = Mathf.Cos( angle ) * -10 + height;
			sprites[itr].Button._Position.z = cos * -0.05f + -0.1f;
			sprites[itr].Button._Scale = Vector3.one * ( cos * 0.25f + 0.75f );
		}
	}

	/// <summary>
	/// Called by the curtain's fade_out when it finishes.
	/// </summary>
	void LoadBattleScene()
	{
		Application.LoadLevel( "battle" );
	}
	
	/// <summary>
	/// Varies a roll animation so buttons do not wobble in sync. The swing becomes ±angle on keys 1
	/// and 3, keys 0, 2 and 4 get random speeds between speedMin and speedMax, and playback starts
	/// at a random time from 0 to 4, the length of one cycle. Entities that test false, or have no
	/// current animation, are skipped.
	/// </summary>
	void RandomiseRollAnimation( UIEntity entity, float angle = 0.5f, float speedMin = 3, float speedMax = 5 )
	{
		if ( !entity )
			return;
		
		UIAnimation animation = entity.CurrentUIAnimation;
		if ( animation == null )
			return;
		
		animation.Angles.GetFrame( 1 )._Value.z = -angle;
		animation.Angles.GetFrame( 3 )._Value.z = angle;
		animation.Speed.GetFrame( 0 )._Value.x = UnityEngine.Random.Range( speedMin, speedMax );
		animation.Speed.GetFrame( 2 )._Value.x = UnityEngine.Random.Range( speedMin, speedMax );
		animation.Speed.GetFrame( 4 )._Value.x = UnityEngine.Random.Range( speedMin, speedMax );
		animation.Play( UnityEngine.Random.Range( 0.0f, 4.0f ), UI_PLAYBACK_TYPE.Play );
	}
	
	/// <summary>
	/// Covers the screen with the local ad and routes input to ControlLocalAds.
	/// </summary>
	void SetLocalAdsShow()
	{
		_localAdsPin.SetActive( true );
		_menuState = MENU_STATE.LocalAds;
	}
	
	/// <summary>
	/// Tapping the image calls FlipDuckLink. Closing hides the ad, sets Variable.AdsShowTime to 180
	/// seconds from now, and returns to the level panel with the theme carousel as its back target.
	/// </summary>
	void ControlLocalAds()
	{
		if ( UIManager.CheckDownUp() == false )
			return;
		
		if ( UIManager.UppedEntity == _localAdsImg )
			FlipDuckLink();
		else if ( UIManager.UppedEntity == _localAdsClose )
		{
			_localAdsPin.SetActive( false );
			_menuState = MENU_STATE.StageLevel;
			
			Variable.AdsShowTime = DateTime.Now.AddSeconds( 180 );
			
			_prevPin = _stageThemePin;
			_prevState = MENU_STATE.StageTheme;
			
			ChangePin( _stageLevelPin );
			_menuState = MENU_STATE.StageLevel;
		}
	}
}
