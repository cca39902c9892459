/*
 * Builds the splash screen in code: a black full-screen backdrop, a fading-in logo and an animated
 * loading sprite in the bottom-right corner. The switch to the "main" scene is not called
 * directly; it runs from the backdrop animation's done delegate, so it waits for that animation to
 * finish. Awake also schedules the ads time and starts audio first.
 */
using UnityEngine;

public class LogoScene : MonoBehaviour {
    
    void Awake () {
        // Sets the ads time to 180 seconds after this scene starts.
        Variable.AdsShowTime = System.DateTime.Now.AddSeconds(180);
        Audio.Initialise ();
        
        UIPin cp = UIManager.CreateEntity<UIPin> (null, "centre_pin");
        UIImage back = UIManager.CreateEntity<UIImage> (cp, "back");
        back._Position = new Vector3 (0, 0, 10);
        back._Size = new Vector3 (640, 1136, 0);
        back._Texture = "white";
        back._Colour = Color.black;
        back._IsScreenBaseSize = true;
        UIAnimation back_ani = UIManager.CreateUIAnimation (back, "back_ani");
        back_ani.Colour.AddFrame (3);
        back_ani.Colour.AddFrame (4, 1, 1, 1);
        // LoadMainScene runs only when back_ani completes, which is what ends the splash.
        back_ani._WhenDoneType = UI_WHENDONE_TYPE.CallDelegate;
        back_ani._DoneDelegate = LoadMainScene;
        back_ani.Play (UI_PLAYBACK_TYPE.Play, 0);

        UIImage logo = UIManager.CreateEntity<UIImage> (cp, "logo");
        logo._Size = new Vector3 (256, 512, 0);
        logo._Texture = "logo";
        logo._IsUseAlpha = true;
        UIAnimation bright_up = UIManager.CreateUIAnimation (logo, "bright_up");
        bright_up.Colour.AddFrame (0);
        bright_up.Colour.AddFrame (1, 1, 1, 1);
        bright_up.Play (UI_PLAYBACK_TYPE.Play, 0);

        UIPin bp = UIManager.CreateEntity<UIPin> (null, "bottom_right_pin");
        bp._Pivot = UI_PIVOT.BottomRight;

        UISprite loading = UIManager.CreateEntity<UISprite> (bp, "loading");
        loading._Texture = "loading";
        // Negative x and positive y offset the sprite inward from the bottom-right pin.
        loading._Position = new Vector3 (-10, 10, -0.1f);
        loading._Size = new Vector3 (32, 64, 0);
        loading._SpriteSize = new Vector2 (5, 1);
        loading._FrameInterval = 0.025f;
        loading._IsUseAlpha = true;
        loading._IsAnimateSprite = true;
        UIAnimation loading_ani = UIManager.CreateUIAnimation (loading, "loading_ani");
        loading_ani.Alpha.AddFrame (3, 0, 0, 0);
        loading_ani.Alpha.AddFrame (4, 1, 0, 0);
        loading_ani.Play (UI_PLAYBACK_TYPE.Play, 0);
    }
    
    /// <summary>
    /// Reached only through back_ani's done delegate set in Awake.
    /// </summary>
    void LoadMainScene () {
        Application.LoadLevel ("main");
    }
}
