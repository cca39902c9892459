/*
 * Builds UI entities by hand under a fresh UIPin and checks touches, hit tests, animations, sprite
 * cells, fills, styled text, popups, copying and the spell pad. Touch feeds one input event, steps
 * a frame, and lets UIManager read touches only when Controller reports control. Points are given
 * as offsets from (320, 568), the screen point the asserts show an entity at position zero sits
 * on.
 */
using UnityEngine;
using Xunit;

public class UITests : Fresh
{
	// one touch frame as the scenes read it: Controller first, then the UI's raycast
	private static void Touch(System.Action feed)
	{
		feed();
		Engine.Frame();
		if (Controller.GetControl()) UIManager.UpdateTouch();
	}

	/// <summary>
	/// Makes a 200 by 100 button under its own pin and runs 0.1 seconds before returning it, so
	/// callers read it after an update.
	/// </summary>
	private static UISprite Button(float x, float y)
	{
		UIPin pin = UIManager.CreateEntity<UIPin>(null, "pin");
		UISprite button = UIManager.CreateEntity<UISprite>(pin, "button");
		button._Position = new Vector3(x, y, -0.1f);
		button._Size = new Vector2(200, 100);
		button._IsButton = true;
		Engine.Run(0.1f);
		return button;
	}

	[Fact]
	public void ATappedButtonIsReportedAndShrinksWhilePressed()
	{
		UISprite button = Button(100, 50);
		Vector3 scale = button.transform.localScale;

		// The button at (100, 50) spans 0 to 200 in x and 0 to 100 in y, so the offset (150, 80)
		// lands on it.
		Touch(() => Input.FingerDown(0, new Vector2(320 + 150, 568 + 80)));
		Assert.Same(button, UIManager.DownedEntity);
		Engine.Frame();
		Assert.True(button.transform.localScale.x < scale.x);

		Touch(() => Input.FingerUp(0));
		Assert.True(UIManager.CheckDownUp());
		Assert.Same(button, UIManager.UppedEntity);
		Engine.Frame();
		Assert.Equal(scale, button.transform.localScale);

		// beside it
		Touch(() => Input.FingerDown(0, new Vector2(320 + 210, 568 + 50)));
		Touch(() => Input.FingerUp(0));
		// At x 210, past the right edge at 200, no down-up pair is reported.
		Assert.False(UIManager.CheckDownUp());
		Assert.Null(UIManager.UppedEntity);

		// a board that is not a button
		button._IsButton = false;
		Engine.Frame();
		// Clearing _IsButton takes effect after a frame; a tap on the centre is then not reported.
		Touch(() => Input.FingerDown(0, new Vector2(320 + 100, 568 + 50)));
		Touch(() => Input.FingerUp(0));
		Assert.False(UIManager.CheckDownUp());
	}

	[Fact]
	public void ARoundButtonIsHitInsideItsCircleAndMissedInTheCorner()
	{
		UIPin pin = UIManager.CreateEntity<UIPin>(null, "pin");
		UIRoundImage round = UIManager.CreateEntity<UIRoundImage>(pin, "round");
		round._Size = new Vector2(100, 100);
		round._Smoothness = 32;
		round._IsButton = true;
		Engine.Run(0.1f);

		// With size 100 the radius is 50: (45, 0) is inside, while (45, 45) lies about 63.6 from
		// the centre and is missed.
		Touch(() => Input.FingerDown(0, new Vector2(320 + 45, 568)));
		Assert.Same(round, UIManager.DownedEntity);
		Touch(() => Input.FingerUp(0));

		Touch(() => Input.FingerDown(0, new Vector2(320 + 45, 568 + 45)));
		Assert.Null(UIManager.DownedEntity);
		Touch(() => Input.FingerUp(0));

		// an odd size moves the whole circle half a pixel: the centre stays midway between top and bottom, and right and left
		round._Size = new Vector2(101, 101);
		Engine.Run(0.1f);
		// With smoothness 32, ring vertices sixteen apart, such as 9 and 25 or 1 and 17, are
		// compared as opposite points around centre vertex 0.
		Vector3[] v = round.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(v[0].x, (v[9].x + v[25].x) / 2, 5);
		Assert.Equal(v[0].y, (v[1].y + v[17].y) / 2, 5);
	}

	[Fact]
	public void CheckInOutTellsAPointOnABoardFromOneBeside()
	{
		UISprite button = Button(0, 0);
		// Half the 200 by 100 size is 100 by 50, so an x offset of 90 is inside and 110 outside.
		Assert.True(UIManager.CheckInOut(button, new Vector2(320 + 90, 568 + 40)));
		Assert.False(UIManager.CheckInOut(button, new Vector2(320 + 110, 568)));
	}

	[Fact]
	public void AnimationsMoveTurnScaleFadeLoopPingPongAndFinish()
	{
		UIPin pin = UIManager.CreateEntity<UIPin>(null, "pin");
		UIImage image = UIManager.CreateEntity<UIImage>(pin, "image");
		UIAnimation move = UIManager.CreateUIAnimation(image, "move");
		move.Position.AddFrame(0f, 0f, 0f, 0f);
		move.Position.AddFrame(1f, 100f, 0f, 0f);
		move.Angles.AddFrame(0f, 0f, 0f, 0f);
		move.Angles.AddFrame(1f, 0f, 0f, 90f);
		move.Scale.AddFrame(0f, 1f, 1f, 0f);
		move.Scale.AddFrame(1f, 2f, 2f, 0f);
		move.Alpha.AddFrame(0f, 1f);
		move.Alpha.AddFrame(1f, 0f);
		move._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;
		move.Play();

		// Halfway through the one-second tracks gives x 50, angle 45, scale 1.5 and alpha 0.5,
		// each checked with a margin.
		Engine.Run(0.5f);
		Assert.InRange(image._Position.x, 45f, 55f);
		Assert.InRange(image._Angles.z, 40f, 50f);
		Assert.InRange(image._Scale.x, 1.45f, 1.55f);
		Assert.InRange(image._Colour.a, 0.45f, 0.55f);
		// At 1.1 seconds the tracks are past their end, and DeactiveEntity turns the image off.
		Engine.Run(0.6f);
		Assert.False(image.Active);

		image.SetActive(true);
		move._WrapMode = UI_WRAP_MODE.PingPong;
		move.Play();
		// PingPong at 1.5 seconds is halfway back, so playback is Rewind and x is near 50 again.
		Engine.Run(1.5f);
		Assert.Equal(UI_PLAYBACK_TYPE.Rewind, move.PlayBackType);
		Assert.InRange(image._Position.x, 40f, 60f);

		move._WrapMode = UI_WRAP_MODE.Infinite;
		move.Play();
		// Infinite at 1.25 seconds is a quarter into the second loop, near x 25.
		Engine.Run(1.25f);
		Assert.InRange(image._Position.x, 20f, 30f);

		bool done = false;
		move._WrapMode = UI_WRAP_MODE.Once;
		move._WhenDoneType = UI_WHENDONE_TYPE.CallDelegate;
		move._DoneDelegate = () => done = true;
		move.Play();
		// With CallDelegate the end runs _DoneDelegate and leaves the image active.
		Engine.Run(1.1f);
		Assert.True(done);
		Assert.True(image.Active);
	}

	[Fact]
	public void ASpriteStepsThroughItsCellsAndAFilledSpriteCoversItsFill()
	{
		UIPin pin = UIManager.CreateEntity<UIPin>(null, "pin");
		UISprite sprite = UIManager.CreateEntity<UISprite>(pin, "sprite");
		sprite._SpriteSize = new Vector2(2, 2);
		sprite._FrameInterval = 0.1f;
		sprite._IsAnimateSprite = true;
		sprite._IsOneShotSpriteAnimation = true;
		// A 2 by 2 sheet has four cells at 0.1 seconds each: 0.15 seconds reaches cell 1, whose
		// first uv is (0.5, 1), and 0.5 seconds more stops the one-shot run at the last cell, 3.
		Engine.Run(0.15f);
		Assert.Equal(1, sprite._SpriteIndex);
		Vector2[] uv = sprite.GetComponent<MeshFilter>().sharedMesh.uv;
		Assert.Equal(new Vector2(0.5f, 1f), uv[0]);
		Engine.Run(0.5f);
		Assert.Equal(3, sprite._SpriteIndex);
		Assert.False(sprite._IsAnimateSprite);

		UIFilledSprite filled = UIManager.CreateEntity<UIFilledSprite>(pin, "filled");
		filled._Size = new Vector2(200, 100);
		filled._FillType = UI_FILLED_TYPE.Horizontal;
		filled._FillAmount = 0.5f;
		Engine.Run(0.1f);
		Vector3[] v = filled.GetComponent<MeshFilter>().sharedMesh.vertices;
		// Half of a 200-wide horizontal fill covers 100 pixels, which the asserts expect as
		// 100/568 in mesh units from x 0.
		Assert.Equal(0f, v[0].x, 4);
		Assert.Equal(100f / 568f, v[1].x, 4);

		// a radial fill of an odd size keeps its centre midway between opposite corners
		UIFilledSprite radial = UIManager.CreateEntity<UIFilledSprite>(pin, "radial");
		radial._Size = new Vector2(201, 101);
		radial._FillType = UI_FILLED_TYPE.Radial;
		radial._FillAmount = 0.1f;
		Engine.Run(0.1f);
		v = radial.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(v[0].x, (v[3].x + v[5].x) / 2, 5);
		Assert.Equal(v[0].y, (v[3].y + v[5].y) / 2, 5);
	}

	[Fact]
	public void AStyledTextLaysABrokenTextOnTwoLinesWithItsShadow()
	{
		UIPin pin = UIManager.CreateEntity<UIPin>(null, "pin");
		UIStyledText text = UIManager.CreateEntity<UIStyledText>(pin, "text");
		// The <w> tag becomes a line break in both the text and its style shadow, which sits right
		// of and below it with the style colour's alpha.
		text._Text = "Level : 1<w>Choose";
		text._StyleColour = new Color(0, 0, 0, 0.5f);
		Engine.Frame();
		Assert.Equal("Level : 1\nChoose", text.GetComponent<TextMesh>().text);
		Transform style = text.transform.Find("style");
		Assert.Equal("Level : 1\nChoose", style.GetComponent<TextMesh>().text);
		Assert.True(style.localPosition.x > 0 && style.localPosition.y < 0);
		Assert.Equal(0.5f, style.GetComponent<TextMesh>().color.a);

		// a wrapped text wraps again at a new size
		text._Text = "aaa bbb ccc";
		text._WordwrapWidth = 100;
		text._IsWordwrap = true;
		Engine.Frame();
		Assert.Equal("aaa\nbbb\nccc", text.GetComponent<TextMesh>().text);
		// Width 100 breaks the three words onto three lines; after _Size changes, the same text is
		// laid out on one line.
		text._Size = new Vector2(0.5f, 0.5f);
		Engine.Frame();
		Assert.Equal("aaa bbb ccc", text.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void APopupAnsweredByATapGivesItsStateAndEventAndCloses()
	{
		Popup.SetOkCanclePopup(350, "Buy?", POPUP_EVENT.MainStageShopTouch);
		Engine.Run(0.1f);
		Assert.True(Popup.CheckActive());
		UIEntity cancel = UIManager.GetEntity("popup_cancle");
		// The cancel sprite's world position goes through the UI camera to a screen point, so the
		// tap lands on it wherever the popup puts it.
		Vector3 point = GameObject.Find("ui_camera").GetComponent<Camera>().WorldToScreenPoint(cancel.transform.position);

		Touch(() => Input.FingerDown(0, point));
		Touch(() => Input.FingerUp(0));
		Assert.Equal(POPUP_STATE.Cancle, Popup.GetControl());
		Assert.Equal(POPUP_EVENT.MainStageShopTouch, Popup.Event);
		Assert.False(Popup.CheckActive());

		// A last argument of 1 greys the cancel sprite and stops it taking taps; with 2 it is a
		// button again.
		Popup.SetDifficultyPopup(350, "Level : 1", 1);
		Assert.False(((UISprite)cancel)._IsButton);
		Assert.Equal(Color.gray, ((UISprite)cancel)._Colour);
		Popup.SetDifficultyPopup(350, "Level : 1", 2);
		Assert.True(((UISprite)cancel)._IsButton);
	}

	[Fact]
	public void CopyEntityCopiesAnEntityWithItsAnimations()
	{
		UISprite button = Button(10, 20);
		button._SpriteSize = new Vector2(1, 4);
		UIAnimation roll = UIManager.CreateUIAnimation(button, "roll");
		roll.Angles.AddFrame(0f, 0f, 0f, 0f);
		roll.Angles.AddFrame(1f, 0f, 0f, 10f);

		UISprite copy = UIManager.CopyEntity<UISprite>(button, "copy");
		Assert.Equal(button._Position, copy._Position);
		Assert.Equal(button._SpriteSize, copy._SpriteSize);
		Assert.True(copy._IsButton);
		Assert.Same(button.ParentEntity, copy.ParentEntity);
		Assert.Equal(1, copy.UIAnimationCount);
		Assert.Equal(2, copy.GetAnimation("roll").Angles.FrameCount);
		// The copy carries its own animation holding the same two frames, not the original object.
		Assert.NotSame(roll, copy.GetAnimation("roll"));

		// a plain pin copies too; a destroyed copy leaves the manager's list
		UIPin pin = (UIPin)button.ParentEntity;
		pin._Position = new Vector3(5, 6, 0);
		Assert.Equal(pin._Position, UIManager.CopyEntity<UIPin>(pin, "pin_copy")._Position);
		Object.DestroyImmediate(copy.gameObject);
		// ReferenceEquals is used because Unity's == reports a destroyed object as null; this
		// checks that the manager hands back a real null for the copy's name.
		Assert.True(ReferenceEquals(null, UIManager.GetEntity("copy")));

		// the calls over every entity pass the pins by
		UIManager.SetAllEntityScreenBaseSize(true);
		UIManager.SetAllEntityButtonDown(true);
		Assert.True(button._IsScreenBaseSize);
		Assert.True(button._IsBePressed);
	}

	[Fact]
	public void EachPadButtonLinkedIsReported()
	{
		SpellCaster.Initialise();
		Engine.Run(0.1f);
		SpellCaster.Reset();
		Touch(() => Input.FingerDown(0, PadButton(1)));
		// A first button and a move onto a new one each report a link; a second move onto the same
		// button does not, leaving the pattern 1 then 2.
		Assert.True(SpellCaster.Control());
		Touch(() => Input.FingerMove(0, PadButton(2)));
		Assert.True(SpellCaster.Control());
		Touch(() => Input.FingerMove(0, PadButton(2)));
		Assert.False(SpellCaster.Control());
		Assert.Equal(new byte[] { 1, 2 }, SpellCaster.GetPattern());
	}
}
