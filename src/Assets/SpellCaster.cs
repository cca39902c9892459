/*
 * Builds and drives a 3×3 touch pattern pad. SpellCaster keeps all pad state in static fields, and
 * the first call to any static entry point creates one hidden GameObject with its UI: buttons,
 * connecting lines and hit effects. Touch input goes through Control, which records newly touched
 * buttons as 1-based numbers, draws a line from the previous button and inserts any skipped middle
 * button. GetPattern copies the recorded sequence into a preallocated PatternBuffer array,
 * ButtonEffect fades the touched buttons back, and Reset clears the record. CC_INFO is a plain
 * value record, and StageInfo maps a theme and level to a row of a fixed stage table.
 */
using UnityEngine;
using System.Collections;

#region CC_INFO
public struct CC_INFO
{
	public CC_TYPE CCType;
	public float Duration;
	public float Interval;
	public float RemainTime;
	public float Dmg;

	/// <summary>
	/// Returns every field to CC_TYPE.None or zero; because CC_INFO is a struct, calling this on a
	/// copy leaves the original value unchanged.
	/// </summary>
	public void Reset()
	{
		CCType = CC_TYPE.None;
		Duration = 0f;
		Interval = 0f;
		RemainTime = 0f;
		Dmg = 0f;
	}
}
#endregion

#region SpellCaster
/// <summary>
/// Used only through its static members; the single component instance exists to own the fade
/// coroutine, and Initialise creates it on demand.
/// </summary>
public class SpellCaster : MonoBehaviour
{
	/// <summary>
	/// Grid dimensions. Create sets _casterSize to their product (9), and buttons are numbered 1..9
	/// row by row from the top-left, which the middle-button rules in Control depend on.
	/// </summary>
	private const int CASTER_ROW = 3;
	private const int CASTER_COLUMN = 3;

	private static UIPin _casterPin = null;
	private static UIPin _buttonPin = null;
	private static UIPin _linePin = null;
	private static UIRoundImage[] _buttons = null;
	private static UIImage[] _lineImages = null;
	private static UISprite[] _effectImages = null;
	/// <summary>
	/// Per-button flag indexed by button number minus 1, so each button can enter the pattern only
	/// once.
	/// </summary>
	private static bool[] _buttonTouchChecks = null;
	/// <summary>
	/// Touch order as 1-based button numbers; only the first _patternSize entries are valid, and 0
	/// marks an empty slot.
	/// </summary>
	private static byte[] _touchedButtonIndices = null;

	private static GameObject _casterObject = null;
	private static SpellCaster _spellCaster = null;

	/// <summary>
	/// Count of valid entries in _touchedButtonIndices; it can be at most 9, because each button is
	/// added once.
	/// </summary>
	private static int _patternSize = 0;
	private static int _casterSize = 0;
	/// <summary>
	/// Set by ButtonEffect and read by PerformButtonEffect to decide whether the hit sprites play.
	/// </summary>
	private static bool _isCorrect = false;

	/// <summary>
	/// Returns at once when the component already exists. Create runs only when the component is
	/// newly added here, so the static UI arrays are built together with the component.
	/// </summary>
	public static void Initialise()
	{
		if(_spellCaster)
		{
			return;
		}

		if(_casterObject)
		{
			_spellCaster = _casterObject.GetComponent<SpellCaster>();
			if(_spellCaster == null)
			{
				_spellCaster = _casterObject.AddComponent<SpellCaster>();
				_spellCaster.Create();
			}
		}
		else
		{
			_casterObject = new GameObject("spell_caster");
			_spellCaster = _casterObject.AddComponent<SpellCaster>();
			_spellCaster.Create();
		}
	}

	/// <summary>
	/// With isJustReset true, the running fade is stopped and every button gets the default colour
	/// at once; with false, the colours are left to any fade in progress. Both paths hide the lines
	/// and clear the record.
	/// </summary>
	public static void Reset(bool isJustReset = true)
	{
		SpellCaster.Initialise();

		if(isJustReset)
		{
			_spellCaster.StopCoroutine("PerformButtonEffect");

			for(int i = 0; i < _casterSize; i++)
			{
				_buttons[i]._Colour = Const.DEFAULT_PATTERN_BUTTON_COLOUR;
			}
		}

		// _lineImages has one entry fewer than the buttons (8 for 9), so this loop stops one short
		// and the last check and index slot are cleared after it.
		for(int i = 0; i < _casterSize - 1; i++)
		{
			_lineImages[i].SetActive(false);
			_buttonTouchChecks[i] = false;
			_touchedButtonIndices[i] = 0;
		}

		int last = _casterSize - 1;
		_buttonTouchChecks[last] = false;
		_touchedButtonIndices[last] = 0;

		_patternSize = 0;
	}

	/// <summary>
	/// The coroutine is started by name so that Reset can stop it with StopCoroutine(string), which
	/// in Unity only stops coroutines that were started by name.
	/// </summary>
	public static void ButtonEffect(bool isCorrect)
	{
		SpellCaster.Initialise();

		_isCorrect = isCorrect;
		_spellCaster.StartCoroutine("PerformButtonEffect");
	}

	/// <summary>
	/// Returns the shared PatternBuffer array of exactly _patternSize bytes. A later call with the
	/// same length overwrites it, so callers must copy it if they keep it. With nothing touched it
	/// returns null; touching 1 then 3 gives {1,2,3}.
	/// </summary>
	public static byte[] GetPattern()
	{
		SpellCaster.Initialise();

		byte[] pattern = PatternBuffer.Get(_patternSize);
		if(pattern == null)
		{
			return null;
		}

		for(int i = 0; i < _patternSize; i++)
		{
			pattern[i] = _touchedButtonIndices[i];
		}

		return pattern;
	}

	public static void SetActive(bool active)
	{
		SpellCaster.Initialise();

		_casterPin.SetActive(active);
	}

	/// <summary>
	/// Returns true only after adding a button that the touched entity matches and that is not yet
	/// in the pattern; a null touch, a non-button or a repeat returns false. The first button just
	/// starts the sequence, while later ones also draw a line and play the link sound.
	/// </summary>
	public static bool Control()
	{
		SpellCaster.Initialise();

		if(UIManager.TouchedEntity == null)
		{
			return false;
		}

		for(int i = 0; i < _buttons.Length; i++)
		{
			if(_buttons[i] != UIManager.TouchedEntity)
			{
				continue;
			}

			if(_buttonTouchChecks[i])
			{
				continue;
			}

			_buttons[i]._Colour = Const.TOUCHED_PATTERN_BUTTON_COLOUR;
			_buttonTouchChecks[i] = true;

			// Buttons are stored 1-based so that 0 can mark empty slots; the previous button's
			// array index is therefore its stored value minus 1.
			byte thisButtonIdx = (byte)(i + 1);
			_touchedButtonIndices[_patternSize] = thisButtonIdx;

			if(_patternSize == 0)
			{
				_patternSize++;
				return true;
			}

			Vector3 firstRelativePosition = Vector3.zero;
			Vector3 secondRelativePosition = Vector3.zero;
			Vector3 firstScaledPosition = Vector3.zero;
			Vector3 secondScaledPosition = Vector3.zero;

			// lastButtonIdx is the previous entry and also picks the line slot. After a middle
			// button is inserted, one slot is skipped, but the slot never passes 7 because
			// _patternSize is at most 8 before a new button is added.
			int lastButtonIdx = _patternSize - 1;
			firstRelativePosition = _buttons[_touchedButtonIndices[lastButtonIdx] - 1]._Position;
			secondRelativePosition = _buttons[i]._Position;
			firstScaledPosition = _buttons[_touchedButtonIndices[lastButtonIdx] - 1].ScaledPosition;
			secondScaledPosition = _buttons[i].ScaledPosition;

			UIImage lineImage = _lineImages[lastButtonIdx];
			// The line sits at the midpoint of the two buttons in relative coordinates. Its z
			// angle comes from Math.Angle between straight up and the scaled direction, and its
			// height is the scaled distance, so one image spans the whole link.
			lineImage._Position = (firstRelativePosition + secondRelativePosition) * 0.5f;
			lineImage._Position.z = 0.01f;
			lineImage._Angles.z = Math.Angle(Vector3.up, secondScaledPosition - firstScaledPosition, Vector3.forward);
			lineImage._Size.y = Vector3.Distance(firstScaledPosition, secondScaledPosition);
			lineImage.UpdateEntity();
			lineImage.SetActive(true);

			// find middle button if there is a middle button between each other
			byte smallIdx = 0;
			byte bigIdx = 0;
			byte thatButtonIdx = _touchedButtonIndices[lastButtonIdx];
			// Ordering the pair keeps bigIdx - smallIdx non-negative, so the byte cast below
			// cannot wrap.
			if(thatButtonIdx > thisButtonIdx)
			{
				smallIdx = thisButtonIdx;
				bigIdx = thatButtonIdx;
			}
			else
			{
				smallIdx = thatButtonIdx;
				bigIdx = thisButtonIdx;
			}

			int middleButtonIdx = 0;
			byte diff = (byte)(bigIdx - smallIdx);

			// With row-major numbering, a gap of 2 ending at 3, 6 or 9 joins a row's two ends (4
			// and 6 give 5). A gap of 6 joins a column's two ends (2 and 8 give 5), and 1–9 or 3–7
			// are the diagonals through 5. Other pairs, such as 3 and 5, are neighbours and leave
			// 0.
			if(diff == 2)
			{
				if(bigIdx == 3 || bigIdx == 6 || bigIdx == 9)
				{
					middleButtonIdx = bigIdx - 1;
				}
			}
			else if(diff == 6)
			{
				if(bigIdx == 7 || bigIdx == 8 || bigIdx == 9)
				{
					middleButtonIdx = bigIdx - 3;
				}
			}
			else if((smallIdx == 1 && bigIdx == 9) || (smallIdx == 3 && bigIdx == 7))
			{
				middleButtonIdx = 5;
			}

			// With no middle button, or one already in the pattern, the link is direct and only
			// the new button is appended.
			if(middleButtonIdx == 0 || _buttonTouchChecks[middleButtonIdx - 1] == true)
			{
				_patternSize++;
				Audio.PlayEffect(AUDIO_EFFECT.SpellLink);
				return true;
			}

			// An untouched middle button is claimed and recorded before the new one, so 7 then 9
			// records 7, 8, 9. The single line drawn above already passes through it, and no
			// second line is activated.
			_buttons[middleButtonIdx - 1]._Colour = Const.TOUCHED_PATTERN_BUTTON_COLOUR;
			_buttonTouchChecks[middleButtonIdx - 1] = true;
			_touchedButtonIndices[_patternSize] = (byte)middleButtonIdx;
			_touchedButtonIndices[_patternSize + 1] = thisButtonIdx;
			_patternSize += 2;

			Audio.PlayEffect(AUDIO_EFFECT.SpellLink);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Builds the whole pad once: a bottom-pivoted root pin, a background, and child pins for
	/// buttons and lines. One template of each element is made and copied for the rest, then grid
	/// positions and the touch-state arrays are set. Every other static member relies on these
	/// arrays, which Initialise guarantees by calling this first.
	/// </summary>
	private void Create()
	{
		_casterSize = CASTER_ROW * CASTER_COLUMN;

		_buttons = new UIRoundImage[_casterSize];
		_lineImages = new UIImage[_casterSize - 1];
		_effectImages = new UISprite[_casterSize];

		_casterPin = UIManager.CreateEntity<UIPin>(null, "spell_caster_pin");
		_casterPin._Pivot = UI_PIVOT.Bottom;
		_casterPin._Position = new Vector3(0f, UIVariable._InputViewHalf);
		_casterPin._IsScreenBasePosition = true;
		_casterPin._IsInheritPivot = false;

		UIImage casterBack = UIManager.CreateEntity<UIImage>(_casterPin, "caster_back");
		casterBack._Position = new Vector3(0f, 0f, 0.5f);
		// The background spans the screen width and the share of screen height left outside the
		// main camera's viewport rect height.
		casterBack._Size = new Vector2(UIConst.BASE_SCREEN_WIDTH, UIConst.BASE_SCREEN_HEIGHT * (1f - UIConst.MAIN_CAMERA_VIEWPORT_RECT.height));
		casterBack._Colour = new Color(0.5195312f, 0.4726562f, 0.3945312f);
		casterBack._IsAutoUpdate = false;
		casterBack._IsScreenBaseSize = true;
		casterBack._Texture = "back_board";

		_buttonPin = UIManager.CreateEntity<UIPin>(_casterPin, "button_pin");
		_buttonPin._IsInheritPivot = false;

		_linePin = UIManager.CreateEntity<UIPin>(_casterPin, "line_pin");
		// The root's layers are set at different depths: the background at z 0.5, the line pin at
		// 0.1, and the effects at -0.3.
		_linePin._Position = new Vector3(0f, 0f, 0.1f);
		_linePin._IsInheritPivot = false;

		_buttons[0] = UIManager.CreateEntity<UIRoundImage>(_buttonPin, "button_1");
		_buttons[0]._Size = Const.PATTERN_BUTTON_SIZE;
		_buttons[0]._Texture = "pad";
		_buttons[0]._IsButton = true;
		_buttons[0]._Smoothness = 20;
		_buttons[0]._IsUseAlpha = true;
		_buttons[0]._IsScreenBasePosition = true;

		_lineImages[0] = UIManager.CreateEntity<UIImage>(_linePin, "line_1");
		// Line thickness is a tenth of the horizontal button spacing, scaled by _RelativeScale.
		// The length starts at 0 and is set per link in Control.
		_lineImages[0]._Size = new Vector3(Const.PATTERN_BUTTON_INTERVAL.x * 0.1f * UIVariable._RelativeScale, 0f);
		_lineImages[0]._Colour = Const.PATTERN_LINE_COLOUR;
		_lineImages[0]._IsAutoAdjustSize = false;
		_lineImages[0]._IsAutoUpdate = false;
		_lineImages[0]._IsScreenBasePosition = true;
		_lineImages[0].SetActive(false);

		_effectImages[0] = UIManager.CreateEntity<UISprite>(_buttonPin, "effect_1");
		_effectImages[0]._Size = Const.PATTERN_BUTTON_SIZE * 1.15f;
		_effectImages[0]._Texture = "activate";
		_effectImages[0]._SpriteSize = new Vector2(5f, 6f);
		// Each sprite frame lasts 1/75 s, and the one-shot flag plays the sheet once per
		// activation.
		_effectImages[0]._FrameInterval = 1f / 75f;
		_effectImages[0]._FrameSkip = 1;
		_effectImages[0]._IsOneShotSpriteAnimation = true;
		_effectImages[0]._IsUseAlpha = true;
		_effectImages[0]._IsScreenBasePosition = true;

		UIAnimation effectAnimation = UIManager.CreateUIAnimation(_effectImages[0], "effect_ani");
		effectAnimation.Scale.AddFrame(0f);
		effectAnimation.Scale.AddFrame(0.25f, 2f, 2f, 0f);
		effectAnimation.Alpha.AddFrame(0f, 1f, 0f, 0f);
		effectAnimation.Alpha.AddFrame(0.25f, 0f, 0f, 0f);

		// Copies the three templates. Only 8 lines are made because 9 buttons form at most 8
		// links, hence the i < _casterSize - 1 guard.
		for(int i = 1; i < _casterSize; i++)
		{
			_buttons[i] = UIManager.CopyEntity<UIRoundImage>(_buttons[0], string.Format("button_{0}", i + 1));

			_effectImages[i] = UIManager.CopyEntity<UISprite>(_effectImages[0], string.Format("effect_{0}", i + 1));

			if(i < _casterSize - 1)
			{
				_lineImages[i] = UIManager.CopyEntity<UIImage>(_lineImages[0], string.Format("line_{0}", i + 1));
				_lineImages[i].SetActive(false);
			}
		}

		int idx = 0;
		for(int i = 0; i < CASTER_ROW; i++)
		{
			for(int j = 0; j < CASTER_COLUMN; j++)
			{
				idx = i * CASTER_COLUMN + j;

				// Column j gives x = interval.x × (j−1), and row i gives y = −interval.y × (i−1).
				// Button 1 (i=0, j=0) is at (−x, +y), button 5 is at the pin origin, and button 9
				// is at (+x, −y).
				_buttons[idx]._Position = new Vector3(Const.PATTERN_BUTTON_INTERVAL.x * (j - 1f), Const.PATTERN_BUTTON_INTERVAL.y * (i - 1f) * -1f);

				// Each effect shares its button's position but with its own z, and stays hidden
				// until a correct pattern plays it.
				_effectImages[idx]._Position = _buttons[idx]._Position;
				_effectImages[idx]._Position.z = -0.3f;
				_effectImages[idx].SetActive(false);
			}
		}

		_buttonTouchChecks = new bool[_casterSize];
		_touchedButtonIndices = new byte[_casterSize];

		// Init ignores repeat calls, so the pool is built only once however often Create runs.
		PatternBuffer.Init();
	}

	/// <summary>
	/// Copies the pattern first, so a Reset(false) or new touches that rewrite the shared arrays do
	/// not change which buttons this run recolours. On a correct pattern, each touched button's
	/// sprite restarts from frame 0 and is hidden again once the fade ends.
	/// </summary>
	IEnumerator PerformButtonEffect()
	{
		float timer = 0f;
		int size = _patternSize;
		byte[] indices = new byte[size];
		System.Array.Copy(_touchedButtonIndices, indices, size);

		if(_isCorrect)
		{
			for(int i = 0; i < size; i++)
			{
				UISprite sprite = _effectImages[indices[i] - 1];
				sprite.CurrentUIAnimation.Play(UI_PLAYBACK_TYPE.Play, 0f);
				sprite._SpriteIndex = 0;
				sprite._IsAnimateSprite = true;
				sprite.SetActive(true);
			}
		}

		while(timer < 1f)
		{
			for(int i = 0; i < size; i++)
			{
				// The colour goes from the touched colour toward the default as timer grows. timer
				// rises by four times the frame time, so the fade lasts about 0.25 s; at 60 fps
				// each step is about 0.067, or roughly 15 frames.
				_buttons[indices[i] - 1]._Colour = Color.Lerp(Const.TOUCHED_PATTERN_BUTTON_COLOUR, Const.DEFAULT_PATTERN_BUTTON_COLOUR, timer);
			}

			timer += Time.deltaTime * 4f;

			yield return null;
		}

		if(_isCorrect)
		{
			for(int i = 0; i < size; i++)
			{
				_effectImages[indices[i] - 1].SetActive(false);
			}
		}
	}
}
#endregion

#region PatternBuffer
/// <summary>
/// Pool of nine arrays with lengths 1 to 9, one per possible pattern length, so GetPattern
/// allocates nothing. The same array comes back every time for a given length.
/// </summary>
public class PatternBuffer
{
	private static bool _isInit = false;
	private static System.Collections.Generic.List<byte[]> _buffer;

	/// <summary>
	/// Repeat calls return early, so the arrays are created only once; Get needs this to have run
	/// first, which SpellCaster.Create does.
	/// </summary>
	public static void Init()
	{
		if(_isInit)
		{
			return;
		}

		_isInit = true;

		_buffer = new System.Collections.Generic.List<byte[]>(9);

		for(int i = 1; i < 10; i++)
		{
			byte[] buf = new byte[i];
			_buffer.Add(buf);
		}
	}

	/// <summary>
	/// A length of 0 or less returns null. Length n maps to list index n−1, so Get(3) returns the
	/// 3-byte array; a length above 9 is outside the list and List throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static byte[] Get(int idx)
	{
		if(idx - 1 < 0)
		{
			return null;
		}

		return _buffer[idx - 1];
	}
}
#endregion

public class StageInfo
{
#region Override Functions
	public StageInfo()
	{
	}
#endregion

#region Static Data
	/// <summary>
	/// 80 entries, 16 per theme, in the order 1-1 to 5-16; Get depends on exactly this layout. Any
	/// field an entry leaves out keeps its default value, so the theme 4 and 5 entries carry only
	/// Theme and No.
	/// </summary>
	private static STAGEINFO [] _stageInfos = new STAGEINFO[]{
		// 1-1
		new STAGEINFO () { Theme = 1, No = 1, PlayTime = 40f, GenTime = 2.5f, EnemyScore = 2, BossPoolNo = -1, WaveCount = new int[]{}, WaveGenTime = new float[]{}},
		// 1-2
		new STAGEINFO () { Theme = 1, No = 2, PlayTime = 45f, GenTime = 2.5f, EnemyScore = 2, SpecialPoolNo = 2, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{25f}},
		// 1-3
		new STAGEINFO () { Theme = 1, No = 3, PlayTime = 51f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 1, SpecialPoolNo = 1, BossPoolNo = -1, WaveCount = new int[]{2,2}, WaveGenTime = new float[]{30f}},
		// 1-4
		new STAGEINFO () { Theme = 1, No = 4, PlayTime = 60f, GenTime = 3f, EnemyScore = 3, BasicPoolNo = 1, SpecialPoolNo = 2, BossPoolNo = -1, WaveCount = new int[]{1,1,0}, WaveGenTime = new float[]{18f,48f}},
		// 1-5
		new STAGEINFO () { Theme = 1, No = 5, PlayTime = 44f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 1, SpecialPoolNo = 4, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{32f}},
		// 1-6
		new STAGEINFO () { Theme = 1, No = 6, PlayTime = 52f, GenTime = 3f, EnemyScore = 3, BasicPoolNo = 2, SpecialPoolNo = 4, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{36f}},
		// 1-7
		new STAGEINFO () { Theme = 1, No = 7, PlayTime = 60f, GenTime = 2.9f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 4, BossPoolNo = -1, WaveCount = new int[]{1,1,1}, WaveGenTime = new float[]{20f,48f}},
		// 1-8
		new STAGEINFO () { Theme = 1, No = 8, PlayTime = 68f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 4, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{24f,56f}},
		// 1-9
		new STAGEINFO () { Theme = 1, No = 9, PlayTime = 44f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 5, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{32f}},
		// 1-10
		new STAGEINFO () { Theme = 1, No = 10, PlayTime = 52f, GenTime = 2.9f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 5, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{36f}},
		// 1-11
		new STAGEINFO () { Theme = 1, No = 11, PlayTime = 60f, GenTime = 2.7f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 5, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{20f,48f}},
		// 1-12
		new STAGEINFO () { Theme = 1, No = 12, PlayTime = 68f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 5, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{24f,56f}},
		// 1-13
		new STAGEINFO () { Theme = 1, No = 13, PlayTime = 70f, GenTime = 2.9f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 6, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{25f,55f}},
		// 1-14
		new STAGEINFO () { Theme = 1, No = 14, PlayTime = 85f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 6, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{20f,45f,70f}},
		// 1-15
		new STAGEINFO () { Theme = 1, No = 15, PlayTime = 100f, GenTime = 2.7f, EnemyScore = 3, BasicPoolNo = 3, SpecialPoolNo = 6, WaveCount = new int[]{2,2,2}, WaveGenTime = new float[]{30f,60f,90f}},
		// 1-16
		new STAGEINFO () { Theme = 1, No = 16, PlayTime = 999f, GenTime = 3f, EnemyScore = 9, BossPoolNo = -1, WaveCount = new int[]{3,2,1}, WaveGenTime = new float[]{20f,40f,60f,85f,110f,140f,175f,215f,260f,310f}},

		// 2-1
		new STAGEINFO () { Theme = 2, No = 1, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 7, SpecialPoolNo = 8, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 2-2
		new STAGEINFO () { Theme = 2, No = 2, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 8, SpecialPoolNo = 7, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 2-3
		new STAGEINFO () { Theme = 2, No = 3, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 9, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 2-4
		new STAGEINFO () { Theme = 2, No = 4, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 9, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{30f,62f}},
		// 2-5
		new STAGEINFO () { Theme = 2, No = 5, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 10, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 2-6
		new STAGEINFO () { Theme = 2, No = 6, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 10, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 2-7
		new STAGEINFO () { Theme = 2, No = 7, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 10, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 2-8
		new STAGEINFO () { Theme = 2, No = 8, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 10, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{30f,62f}},
		// 2-9
		new STAGEINFO () { Theme = 2, No = 9, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 11, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 2-10
		new STAGEINFO () { Theme = 2, No = 10, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 11, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 2-11
		new STAGEINFO () { Theme = 2, No = 11, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 11, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 2-12
		new STAGEINFO () { Theme = 2, No = 12, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 11, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{30f,62f}},
		// 2-13
		new STAGEINFO () { Theme = 2, No = 13, PlayTime = 70f, GenTime = 2.7f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 12, BossPoolNo = -1, WaveCount = new int[]{2,2,2}, WaveGenTime = new float[]{25f,55f}},
		// 2-14
		new STAGEINFO () { Theme = 2, No = 14, PlayTime = 85f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 12, BossPoolNo = -1, WaveCount = new int[]{2,2,2,1}, WaveGenTime = new float[]{20f,45f,70f}},
		// 2-15
		new STAGEINFO () { Theme = 2, No = 15, PlayTime = 100f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 9, SpecialPoolNo = 12, BossPoolNo = 1, WaveCount = new int[]{2,2,2}, WaveGenTime = new float[]{30f,60f,90f}},
		// 2-16
		new STAGEINFO () { Theme = 2, No = 16, PlayTime = 999f, GenTime = 3f, EnemyScore = 9, BossPoolNo = -1, WaveCount = new int[]{3,2,1}, WaveGenTime = new float[]{20f,40f,60f,85f,110f,140f,175f,215f,260f,310f}},

		// 3-1
		new STAGEINFO () { Theme = 3, No = 1, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 7, SpecialPoolNo = 13, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 3-2
		new STAGEINFO () { Theme = 3, No = 2, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 12, SpecialPoolNo = 13, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 3-3
		new STAGEINFO () { Theme = 3, No = 3, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 13, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 3-4
		new STAGEINFO () { Theme = 3, No = 4, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 13, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{30f,62f}},
		// 3-5
		new STAGEINFO () { Theme = 3, No = 5, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 15, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 3-6
		new STAGEINFO () { Theme = 3, No = 6, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 15, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 3-7
		new STAGEINFO () { Theme = 3, No = 7, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 15, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 3-8
		new STAGEINFO () { Theme = 3, No = 8, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 15, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{30f,62f}},
		// 3-9
		new STAGEINFO () { Theme = 3, No = 9, PlayTime = 50f, GenTime = 3.2f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 16, BossPoolNo = -1, WaveCount = new int[]{2,1,0}, WaveGenTime = new float[]{38f}},
		// 3-10
		new STAGEINFO () { Theme = 3, No = 10, PlayTime = 58f, GenTime = 2.8f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 16, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{46f}},
		// 3-11
		new STAGEINFO () { Theme = 3, No = 11, PlayTime = 66f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 16, BossPoolNo = -1, WaveCount = new int[]{2,1,1}, WaveGenTime = new float[]{26f,54f}},
		// 3-12
		new STAGEINFO () { Theme = 3, No = 12, PlayTime = 74f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 16, BossPoolNo = -1, WaveCount = new int[]{2,2,1}, WaveGenTime = new float[]{30f,62f}},
		// 3-13
		new STAGEINFO () { Theme = 3, No = 13, PlayTime = 70f, GenTime = 2.7f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 17, BossPoolNo = -1, WaveCount = new int[]{2,2,2}, WaveGenTime = new float[]{25f,55f}},
		// 3-14
		new STAGEINFO () { Theme = 3, No = 14, PlayTime = 85f, GenTime = 2.6f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 17, BossPoolNo = -1, WaveCount = new int[]{2,2,2,1}, WaveGenTime = new float[]{20f,45f,70f}},
		// 3-15
		new STAGEINFO () { Theme = 3, No = 15, PlayTime = 100f, GenTime = 2.5f, EnemyScore = 3, BasicPoolNo = 14, SpecialPoolNo = 17, BossPoolNo = 2, WaveCount = new int[]{2,2,2}, WaveGenTime = new float[]{30f,60f,90f}},
		// 3-16
		new STAGEINFO () { Theme = 3, No = 16, PlayTime = 999f, GenTime = 3f, EnemyScore = 9, SpecialPoolNo = 6, BossPoolNo = -1, WaveCount = new int[]{3,2,1}, WaveGenTime = new float[]{20f,40f,60f,85f,110f,140f,175f,215f,260f,310f}},

		// 4-1
		new STAGEINFO () { Theme = 4, No = 1},
		// 4-2
		new STAGEINFO () { Theme = 4, No = 2},
		// 4-3
		new STAGEINFO () { Theme = 4, No = 3},
		// 4-4
		new STAGEINFO () { Theme = 4, No = 4},
		// 4-5
		new STAGEINFO () { Theme = 4, No = 5},
		// 4-6
		new STAGEINFO () { Theme = 4, No = 6},
		// 4-7
		new STAGEINFO () { Theme = 4, No = 7},
		// 4-8
		new STAGEINFO () { Theme = 4, No = 8},
		// 4-9
		new STAGEINFO () { Theme = 4, No = 9},
		// 4-10
		new STAGEINFO () { Theme = 4, No = 10},
		// 4-11
		new STAGEINFO () { Theme = 4, No = 11},
		// 4-12
		new STAGEINFO () { Theme = 4, No = 12},
		// 4-13
		new STAGEINFO () { Theme = 4, No = 13},
		// 4-14
		new STAGEINFO () { Theme = 4, No = 14},
		// 4-15
		new STAGEINFO () { Theme = 4, No = 15},
		// 4-16
		new STAGEINFO () { Theme = 4, No = 16},

		// 5-1
		new STAGEINFO () { Theme = 5, No = 1},
		// 5-2
		new STAGEINFO () { Theme = 5, No = 2},
		// 5-3
		new STAGEINFO () { Theme = 5, No = 3},
		// 5-4
		new STAGEINFO () { Theme = 5, No = 4},
		// 5-5
		new STAGEINFO () { Theme = 5, No = 5},
		// 5-6
		new STAGEINFO () { Theme = 5, No = 6},
		// 5-7
		new STAGEINFO () { Theme = 5, No = 7},
		// 5-8
		new STAGEINFO () { Theme = 5, No = 8},
		// 5-9
		new STAGEINFO () { Theme = 5, No = 9},
		// 5-10
		new STAGEINFO () { Theme = 5, No = 10},
		// 5-11
		new STAGEINFO () { Theme = 5, No = 11},
		// 5-12
		new STAGEINFO () { Theme = 5, No = 12},
		// 5-13
		new STAGEINFO () { Theme = 5, No = 13},
		// 5-14
		new STAGEINFO () { Theme = 5, No = 14},
		// 5-15
		new STAGEINFO () { Theme = 5, No = 15},
		// 5-16
		new STAGEINFO () { Theme = 5, No = 16},
	};
#endregion

#region Static Functions
	/// <summary>
	/// The index is themeNo × 16 + levelNo, so both arguments are zero-based against the labels:
	/// Get(1, 2) gives 18, the entry marked 2-3. Any index of 80 or more falls back to entry 0
	/// (1-1). levelNo is not checked against 16, so Get(0, 16) returns the entry marked 2-1.
	/// </summary>
	public static STAGEINFO Get(int themeNo, int levelNo)
	{
		int idx = themeNo * 16 + levelNo;
		if(idx >= _stageInfos.Length)
		{
			idx = 0;
		}

		return _stageInfos[idx];
	}
#endregion
}
