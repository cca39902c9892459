/*
 * Holds a first-in, first-out pool of 30 red texts under a given UI pin, each with its own copy of
 * a pop-in animation. Init must run before Push or Pop, since it creates the queue, and calling it
 * again clears the queue and fills it with a new set. Pop gives null when the pool is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StackTextPool
{
    static Queue<UIText> _textPool = null;

    public static void Init(UIPin battleLeftPin)
    {
        #region Animation
        // Template only: alpha rises to 1 at 0.2 and fades to 0 at 1, while scale overshoots to 2
        // and settles at 1. Each text gets a copy, and the template is cleared afterwards.
        UIAnimation stackAni = UIManager.CreateUIAnimation(null, "stackAni");
        stackAni.Alpha.AddFrame(0, 0, 0, 0);
        stackAni.Alpha.AddFrame(0.2f, 1, 0, 0);
        stackAni.Alpha.AddFrame(1, 0, 0, 0);
        stackAni.Scale.AddFrame(0, 0, 0, 0);
        stackAni.Scale.AddFrame(0.2f, 2f, 2f, 0);
        stackAni.Scale.AddFrame(1f, 1f, 1f, 0);
        #endregion

        int poolCount = 30;

        if (_textPool == null) _textPool = new Queue<UIText>(poolCount);
        else _textPool.Clear();

        for (int i = 0; i < poolCount; i++)
        {
            UIText text = UIManager.CreateEntity<UIText>(battleLeftPin, "text_stack"+i);
            text._Pivot = UI_PIVOT.Bottom;
            text._Size = new Vector2(0.5f, 0.5f);
            text._Colour = Color.red;
            text.SetActive(false);

            UIAnimation ani = UIManager.CopyUIAnimation(text, stackAni, "stackAni" + i);
            // When the animation ends it deactivates the text.
            ani._WhenDoneType = UI_WHENDONE_TYPE.DeactiveEntity;

            Push(text);
        }

        stackAni.Clear();
        stackAni = null;
    }

    public static void Push(UIText stackText)
    {
        _textPool.Enqueue(stackText);
    }

    public static UIText Pop()
    {
        if (_textPool.Count < 1)
        {
            return null;
        }
        return _textPool.Dequeue();
    }
}
