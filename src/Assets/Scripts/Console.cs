/*
 * Shows Unity log messages in an on-screen IMGUI window. HandleLog is registered as the log
 * callback and appends each message to _logs. OnGUI draws the list over the top half of the
 * screen. The window is toggled by the backquote key, or when Controller.GetUp reports a release
 * on pointers 0, 1 and 2 in the same frame. A toolbar clears the list, hides consecutive repeats
 * and shows stack traces.
 */
using UnityEngine;
using System.Collections.Generic;

public class Console : MonoBehaviour
{
    private const int MARGIN = 5;
    //////////////////////////////////////////////////////////////////////
    struct Log
    {
        public string Message;
        public string StackTrace;
        public LogType Type;
    }
    //////////////////////////////////////////////////////////////////////

    private static readonly Dictionary<LogType, Color> _logColours = new Dictionary<LogType, Color>
    {
        { LogType.Assert, Color.white },
        { LogType.Error, Color.red },
        { LogType.Exception, Color.red },
        { LogType.Log, Color.white },
        { LogType.Warning, Color.yellow },
    };
    /// <summary>
    /// Entries are removed only by the clear button.
    /// </summary>
    private List<Log> _logs = new List<Log>();
    private Rect _windowRect = new Rect();
    private bool _isLogStack;
    private bool _isCollapse;
    private bool _isShow = true;
    private GUIContent _clearLabel = new GUIContent("clear log", "Clear the contents of the console.");
    private GUIContent _collapseLabel = new GUIContent("collapse", "Hide repeated messages.");
    private GUIContent _logStackLabel = new GUIContent("log stack", "Log the stack trace."); 
    private Vector2 _scrollPosition = Vector2.zero;

    //////////////////////////////////////////////////////////////////////
    #region Unity 함수
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Console Init.
    /// </summary>
    void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    /// <summary>
    /// Key Check : `
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            _isShow = !_isShow;
        }

        bool isGesture = true;

        // isGesture stays true only if GetUp is true for each of indices 0, 1 and 2; the first
        // false ends the loop. Each call also overwrites Controller.State.
        for (int i = 0; i < 3; i++)
        {
            isGesture = Controller.GetUp(i);
            if (!isGesture) { break; }
        }

        if (isGesture)
        {
            _isShow = !_isShow;
        }
    }

    /// <summary>
    /// Draw Console Window and Button.
    /// </summary>
    void OnGUI()
    {
        if (!_isShow) { return; }
        // Example: on a 1920×1080 screen this gives the rect (5, 5, 1910, 455).
        _windowRect = new Rect(MARGIN, MARGIN, Screen.width - 2 * MARGIN, Screen.height / 2 - 85);
        // The id must differ from any other GUI window drawn in the same frame.
        GUILayout.Window(123456, _windowRect, ConsoleWindow, "console window ㅇㅁㅇ)/");
    }

    void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable()
    {
        // Removes the callback, so nothing is recorded while the console is disabled.
        Application.RegisterLogCallback(null);
    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    #region 내부 함수
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Console Window Design.
    /// </summary>
    private void ConsoleWindow(int windowID)
    {
        GUILayout.BeginHorizontal();
        if (GUILayout.Button(_clearLabel))
        {
            _logs.Clear();
        }
        _isCollapse = GUILayout.Toggle(_isCollapse, _collapseLabel, GUILayout.ExpandWidth(false));
        _isLogStack = GUILayout.Toggle(_isLogStack, _logStackLabel, GUILayout.ExpandWidth(false));
        GUILayout.EndHorizontal();

        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
        Log log = new Log();
        for (int i = 0; i < _logs.Count; i++)
        {
            log = _logs[i];

            // Collapse compares each message only with the one before it, so the sequence A, A, B,
            // A is shown as A, B, A.
            if (_isCollapse && i > 0)
            {
                if (log.Message == _logs[i - 1].Message) { continue; }
            }

            // GUI.contentColor stays set for later controls. All five LogType values have a
            // colour, and this lookup does no check.
            GUI.contentColor = _logColours[log.Type];
            GUILayout.Label(log.Message);
            if (_isLogStack) { GUILayout.Label(log.StackTrace); }
        }
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Log Handler.
    /// </summary>
    private void HandleLog(string message, string stackTrace, LogType type)
    {
        // With no input on pointer 0, the scroll position is pushed to the end so the newest entry
        // is shown. During a touch or drag the position is left alone so the user can scroll. This
        // call also changes Controller.State and may move its tracked point.
        if (!Controller.GetControl())
        {
            _scrollPosition.y = float.PositiveInfinity;
        }
        _logs.Add(new Log
        {
            Message = message,
            StackTrace = stackTrace,
            Type = type,
        });
    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////
}
