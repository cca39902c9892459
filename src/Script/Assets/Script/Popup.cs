/*
 * Shows one modal dialog at a time, with all its state kept in static fields. Initialise builds it
 * once: it creates a "popup" GameObject with this component, whose Create builds the board, lines,
 * text, loading image and three buttons under a UIPin and hides it. Each Set*Popup wrapper calls
 * SetPopup, which stores the type and next event, lays out the board for the given height, shows
 * the buttons that type needs and activates the pin. Callers then poll GetControl to learn which
 * button was released, which also hides the pin, and read Event to decide what follows. A
 * button-less popup left open for 30 seconds is replaced by an Ok popup reporting an unknown
 * error.
 */
using UnityEngine;


    // ポップアップ
    public class Popup : MonoBehaviour
    {
        // ドット単位
        private const float BIG_MARGIN = 30.0f;
        /// <summary>
        /// Margins are in screen dots. SMALL_MARGIN is also the height of the strip above the
        /// board.
        /// </summary>
        private const float SMALL_MARGIN = 10.0f;

        public Popup()
        {
        }

        /// <summary>
        /// Holds the last result of GetControl, reset to None on every call.
        /// </summary>
        private static POPUP_STATE _state;
        /// <summary>
        /// None before the first popup and after ClosePopup. FixedUpdate's timeout only runs while
        /// this is NoButton.
        /// </summary>
        private static POPUP_TYPE _type = POPUP_TYPE.None;
        /// <summary>
        /// Stored with each popup for the caller to read through Event after a button is released.
        /// It is not cleared on close.
        /// </summary>
        private static POPUP_EVENT _event;

        private static GameObject _popupObject;
        private static Popup _popup;

        // 本体
        private static UIPin _pin;

        // 要素
        private static UIStyledText _text;
        private static UISprite _loadingImage;
        private static UISprite _okButton;
        private static UISprite _cancleButton;
        private static UIImage _board;
        private static UIImage _boardTop;
        private static UIImage _upperLine;
        private static UIImage _lowerLine;
        private static UIImage _closeButton;

        // タイマーは一律に
        private static float _timer;
    
        /// <summary>
        /// Called at the top of most public entry points, so any of them may build the popup on
        /// first use. _popup is tested with Unity's object check, so a destroyed component counts
        /// as missing and is rebuilt. An existing object that already carries a Popup is reused
        /// without calling Create.
        /// </summary>
        public static void Initialise()
        {
            // 二重Initを無視
            if (_popup)
            {
                return;
            }

            if (_popupObject)
            {
                _popup = _popupObject.GetComponent<Popup>();

                if (!_popup)
                {
                    _popup = _popupObject.AddComponent<Popup>();
                    _popup.Create();
                }
            }
            else
            {
                _popupObject = new GameObject("popup");
                _popup = _popupObject.AddComponent<Popup>();
                _popup.Create();

            }
        }

        public void FixedUpdate()
        {
            // Only a NoButton popup counts toward the timeout; for other types _timer stays where
            // SetPopup left it.
            if (_type != POPUP_TYPE.NoButton)
            {
                return;
            }

            // Inside FixedUpdate, Unity's Time.deltaTime is the fixed step. SetPopup zeroes the
            // total for each new popup.
            _timer += Time.deltaTime;

            if (_timer < 30.0f)
            {
                return;
            }

            // After 30 seconds, the popup is replaced by an Ok popup of height 350. That call
            // changes the type, which stops this count.
            SetOkPopup(350, "Unknown error");
        }

        // popupEvent: You can specify the next event
        public static void SetPopup(float height, string text, POPUP_TYPE type, POPUP_EVENT popupEvent)
        {
            // Builds the UI if needed before any element is touched.
            Initialise();

            _type = type;
            _event = popupEvent;
            _timer = 0.0f;

            // Comon
            _board._Size.y = height;
            // Layout is measured from the board's centre. With height 300, the strip sits at 155
            // (150 plus half its 10-dot height), the upper line at 140 and the lower line at -140.
            _boardTop._Position.y = height * 0.5f + _boardTop._Size.y * 0.5f;
            _upperLine._Position.y = height * 0.5f + -SMALL_MARGIN;
            _lowerLine._Position.y = height * -0.5f + SMALL_MARGIN;


            // ロード時以外
            if (_type != POPUP_TYPE.Loading)
            {
                _text._Text = text;
                _text.UpdateEntity(null);
                // The text sits 20% of the height above centre, which is 60 for a 300-dot board;
                // NoButton recentres it below.
                _text._Position.y = _board._Size.y * 0.2f;

                // 不用意に難易度選択ができないようにしたため、デフォルトスプライトに変更
                if (_type != POPUP_TYPE.Difficulty)
                {
                    // The button sheet has four frames (_SpriteSize 1 by 4): Ok and Cancel use
                    // frames 0 and 1, and the difficulty pair uses 2 and 3.
                    _okButton._SpriteIndex = 0;
                    _cancleButton._SpriteIndex = 1;
                }
                else
                {
                    _okButton._SpriteIndex = 2;
                    _cancleButton._SpriteIndex = 3;
                }
            
                // Re-enables Cancel on every popup, undoing the greyed, non-button state
                // SetDifficultyPopup may have left from an earlier call.
                _cancleButton._IsButton = true;
                _cancleButton._Colour = Color.white;

                _text.SetActive(true);
                _loadingImage.SetActive(false);
            }

            switch (_type)
            {
            case POPUP_TYPE.Ok:
                _okButton._Position.x = 0;
                // Puts the button's bottom BIG_MARGIN above the board's bottom: with height 300
                // and a 100-dot button, -150 + 50 + 30 = -70.
                _okButton._Position.y = _board._Size.y * -0.5f + _okButton._Size.y * 0.5f + BIG_MARGIN;

                _okButton.SetActive(true);
                _cancleButton.SetActive(false);
                _closeButton.SetActive(false);

                break;

            case POPUP_TYPE.OkCancle:
                // -320 + 100 + 60 = -160, mirroring Cancel's x of 160. That x is set once in
                // Create and never moved here.
                _okButton._Position.x = -320.0f + _okButton._Size.x * 0.5f + 60.0f;
                _okButton._Position.y = _board._Size.y * -0.5f + _okButton._Size.y * 0.5f + BIG_MARGIN;
                _cancleButton._Position.y = _okButton._Position.y;

                _okButton.SetActive(true);
                _cancleButton.SetActive(true);
                _closeButton.SetActive(false);
                break;

            case POPUP_TYPE.OkCancleClose:      // nothing diff (Close == Cancle)
            case POPUP_TYPE.Difficulty:
                _okButton._Position.x = -320.0f + _okButton._Size.x * 0.5f + 60.0f;
                _okButton._Position.y = _board._Size.y * -0.5f + _okButton._Size.y * 0.5f + BIG_MARGIN;
                _cancleButton._Position.y = _okButton._Position.y;
            
                // Places Close in the top corner: with height 300 and a 90-dot button, 150 - 45 -
                // 15 = 90. Its x stays as Create set it.
                _closeButton._Position.y = _board._Size.y * 0.5f - _closeButton._Size.y * 0.5f - 15.0f;

                _okButton.SetActive(true);
                _cancleButton.SetActive(true);
                _closeButton.SetActive(true);

                break;

            case POPUP_TYPE.NoButton:
                // With no buttons, the text is centred vertically.
                _text._Position.y = 0;

                _okButton.SetActive(false);
                _cancleButton.SetActive(false);
                _closeButton.SetActive(false);

                break;

            // Loading skipped the text setup above, so the text keeps its old contents, hidden,
            // and only the animated loading image shows.
            case POPUP_TYPE.Loading:
                _text.SetActive(false);
                _okButton.SetActive(false);
                _cancleButton.SetActive(false);
                _closeButton.SetActive(false);
                _loadingImage.SetActive(true);

                break;

            default:
                break;
            }

            // 表示
            _pin.SetActive(true);
            _pin.UpdateChildren(null, true);
        }

        public static void SetOkPopup(float height, string text, POPUP_EVENT popupEvent = POPUP_EVENT.None)
        {
            SetPopup(height, text, POPUP_TYPE.Ok, popupEvent);
        }

        // 意図的にオーバーロードを使わないように
        public static void SetOkCanclePopup(float height, string text, POPUP_EVENT popupEvent = POPUP_EVENT.None)
        {
            SetPopup(height, text, POPUP_TYPE.OkCancle, popupEvent);
        }

        public static void SetOkCancleClosePopup(float height, string text, POPUP_EVENT popupEvent = POPUP_EVENT.None)
        {
            SetPopup(height, text, POPUP_TYPE.OkCancleClose, popupEvent);
        }

        // 難易度選択限定
        public static void SetDifficultyPopup(float height, string text, int difficulty)
        {
            // The event is always MainStageLevelSelect. The greying below runs after SetPopup, so
            // SetPopup's reset of Cancel cannot undo it.
            SetPopup(height, text, POPUP_TYPE.Difficulty, POPUP_EVENT.MainStageLevelSelect);

            // 難易度が2よりも低い(1以下の場合は)
            if (difficulty < 2)
            {
                // A difficulty of 1 or less leaves Cancel visible but grey, and no longer a
                // button.
                _cancleButton._IsButton = false;
                _cancleButton._Colour = Color.gray;
                _cancleButton.UpdateEntity(null);
            }
        }

        public static void SetNoButtonPopup(float height, string text)
        {
            SetPopup(height, text, POPUP_TYPE.NoButton, POPUP_EVENT.None);
        }

        public static void SetLoadingPopup(float height)
        {
            SetPopup(height, string.Empty, POPUP_TYPE.Loading, POPUP_EVENT.None);
        }

        // ポップアップを閉じるメソッド
        public static void ClosePopup()
        {
            // Does nothing before Initialise has built the pin. Setting the type to None also
            // stops the NoButton timeout.
            if (_pin != null)
            {
                _type = POPUP_TYPE.None;
                _pin.SetActive(false);
            }
        }

        // 押された状態を教える、よく使わない。
        public static POPUP_STATE GetControl()
        {
            Initialise();

            // The state is recomputed from scratch, so it reflects only this call.
            _state = POPUP_STATE.None;

            // Without a completed press and release, there is nothing to report.
            if (!UIManager.CheckDownUp())
            {
                return _state;
            }

            // モノをチェック
            if (UIManager.UppedEntity == _okButton)
            {
                _state = POPUP_STATE.Ok;
            }
            else if (UIManager.UppedEntity == _cancleButton)
            {
                _state = POPUP_STATE.Cancle;
            }
            else if (UIManager.UppedEntity == _closeButton)
            {
                _state = POPUP_STATE.Close;
            }
            else
            {
                // A release on anything else, including the board or the text, leaves the popup
                // open and reports None.
                return _state;
            }

            // Only hides the pin; _type and _event are kept, so Event still tells the caller what
            // to do next.
            _pin.SetActive(false);

            return _state;
        }

        public static bool CheckActive()
        {
            // Initialising first ensures _pin exists before its Active flag is read.
            Initialise();

            return _pin.Active;
        }

        public static POPUP_TYPE Type
        {
            get
            {
                return _type;
            }
        }

        public static POPUP_STATE State
        {
            get
            {
                return _state;
            }
        }

        public static POPUP_EVENT Event
        {
            get
            {
                return _event;
            }
        }

        private void Create()
        {
            // ピンの作成
            _pin = UIManager.CreateEntity<UIPin>(null, "popup_pin");
            // A z of -9 overrides the constant's depth for the whole dialog.
            _pin._Position = Const.POPUP_POSITION;
            _pin._Position.z = -9.0f;

            // アニメーション
            UIAnimation animation = UIManager.CreateUIAnimation(_pin, "roll_ani");
            // The angle frames swing z through 0, -1, 0, 1 and back to 0, looping forever from the
            // moment the popup is built.
            animation.Angles.AddFrame(0, 0.0f, 0.0f, 0.0f);
            animation.Angles.AddFrame(1, 0.0f, 0.0f, -1.0f);
            animation.Angles.AddFrame(2, 0.0f, 0.0f, 0.0f);
            animation.Angles.AddFrame(3, 0.0f, 0.0f, 1.0f);
            animation.Angles.AddFrame(4, 0.0f, 0.0f, 0.0f);

            animation.Speed.AddFrame(0, 3.0f, 0.0f, 0);
            animation.Speed.AddFrame(1, 0.0f, 0.0f, 0);
            animation.Speed.AddFrame(2, 5.0f, 0.0f, 0);
            animation.Speed.AddFrame(3, 0.0f, 0.0f, 0);
            animation.Speed.AddFrame(4, 3.0f, 0.0f, 0);

            animation._WrapMode = UI_WRAP_MODE.Infinite;

            animation.Play(UI_PLAYBACK_TYPE.Play, 0.0f);

            // ボード
            _board = UIManager.CreateEntity<UIImage>(_pin, "popup_back");
            // The board and its strip are 700 wide; SetPopup later overrides only the board's
            // height.
            _board._Size = new Vector3(700.0f, 300.0f);
            _board._Colour = new Color(0.8945312f, 0.875f, 0.796875f);
            _board._Texture = "white";
            _board._IsAutoUpdate = false;
            _board._IsScreenBaseSize = true;

            _boardTop = UIManager.CreateEntity<UIImage>(_pin, "popup_back_top");
            _boardTop._Size = new Vector3(700.0f, SMALL_MARGIN);
            _boardTop._Colour = new Color(0.7945312f, 0.775f, 0.696875f);
            _boardTop._Texture = "white";
            _boardTop._IsAutoUpdate = false;
            _boardTop._IsScreenBaseSize = true;

            // 区切りの線
            _upperLine = UIManager.CreateEntity<UIImage>(_pin, "popup_line_upper");
            // Each element's z sets its layer: the lines and loading image at -0.1, the text at
            // -0.2 and the buttons at -0.3.
            _upperLine._Position = new Vector3(0.0f, 0.0f, -0.1f);
            _upperLine._Size = new Vector3(700.0f, 5.0f);
            _upperLine._Texture = "popup_line";
            _upperLine._IsAutoUpdate = false;
            _upperLine._IsScreenBaseSize = true;

            // The lower line is a copy of the upper one, and SetPopup places both vertically.
            _lowerLine = UIManager.CopyEntity<UIImage>(_upperLine, "popup_line_lower");

            // 中央画像
            _loadingImage = UIManager.CreateEntity<UISprite>(_pin, "popup_centre_image");
            _loadingImage._Texture = "loading";
            _loadingImage._Position = new Vector3(0.0f, 0.0f, -0.1f);
            _loadingImage._Size = new Vector3(64.0f, 128.0f);
            // Five frames sit in one row, with a _FrameInterval of 0.025 between them.
            _loadingImage._SpriteSize = new Vector2(5.0f, 1.0f);
            _loadingImage._FrameInterval = 0.025f;
            _loadingImage._IsUseAlpha = true;
            _loadingImage._IsAnimateSprite = true;

            // 文字
            _text = UIManager.CreateEntity<UIStyledText>(_pin, "popup_text");
            _text._Position = new Vector3(0.0f, 70.0f, -0.2f);
            _text._Text = "text";
            _text._Alignment = TextAlignment.Center;
            _text._Colour = Color.grey;
            _text._StyleColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            _text._IsAutoUpdate = false;
            
            // ボタン
            _okButton = UIManager.CreateEntity<UISprite>(_pin, "popup_ok");
            _okButton._Position = new Vector3(0.0f, 0.0f, -0.3f);
            _okButton._Size = new Vector3(200.0f, 100.0f);
            _okButton._Texture = "popup_button";
            _okButton._SpriteSize = new Vector2(1, 4);
            _okButton._SpriteIndex = 0;
            _okButton._IsButton = true;
            _okButton._IsUseAlpha = true;

            _cancleButton = UIManager.CopyEntity<UISprite>(_okButton, "popup_cancle");
            // Mirrors the Ok button's x: 320 - 100 - 60 = 160.
            _cancleButton._Position = new Vector3(320.0f + _okButton._Size.x * -0.5f - 60.0f, 0.0f, -0.3f);
            _cancleButton._SpriteIndex = 1;

            _closeButton = UIManager.CopyEntity<UIImage>(_okButton, "popup_close");
            _closeButton._Size = new Vector3(90.0f, 90.0f);
            // 320 - 45 - 10 = 265, just inside the right edge.
            _closeButton._Position = new Vector3(320.0f + _closeButton._Size.x * -0.5f - SMALL_MARGIN, 0.0f, -0.3f);
            _closeButton._Texture = "popup_close";

            // ポップアップは初期状態で停止
            _pin.SetActive(false);
        }
    }
