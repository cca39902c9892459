/*
 * Maps touch input on Android and iOS, and mouse buttons on other platforms, to the states Down,
 * Hold, Move and Up. For touch, the index selects an entry in Input.touches; for the mouse, it
 * selects a button from 0 to 4. Each query first resets the shared _state to None and then sets
 * the state it finds, so State reflects only the latest query of any kind. Hold and Move are told
 * apart by CheckMove: it sums the path length from the point recorded on Down, and Down or Up
 * resets that sum. Every index shares these fields, so tracking two pointers in one frame mixes
 * their movement.
 */
using UnityEngine;

public static class Controller
{
    /// <summary>
    /// A distance in screen pixels along the path, not a straight line. Steps of 8 and 8 give 16,
    /// which is more than 15, so the input counts as Move even if it returned to its start.
    /// </summary>
    private const float DEAD_ZONE = 15;
    /// <summary>
    /// Mouse indices 0 to 4 are accepted; higher values return false.
    /// </summary>
    private const int MOUSE_BUTTON_INDEX_LIMIT = 4;

    private static ControllerState _state = ControllerState.None;
    private static Vector2 _previousPoint = Vector2.zero;
    private static Vector2 _currentPoint = Vector2.zero;
    private static float _movingDistance = 0;

    //////////////////////////////////////////////////////////////////////
    #region 외부 함수
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 해당 Touch에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetControl(int index)
    {
        // Any early return leaves the state as None.
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
        // An index past the number of active touches returns false.
        if (Input.touches.Length < index + 1) { return false; }
            switch (Input.touches[index].phase)
            {
            case (TouchPhase.Began):
                _currentPoint = GetPoint(index);
                _state = ControllerState.Down;
                break;

            case (TouchPhase.Moved):
            case (TouchPhase.Stationary):
                // Both Moved and Stationary go through CheckMove, so a Stationary touch still
                // reports Move once the summed distance passes the dead zone. The early return
                // keeps that sum instead of resetting it.
                if (CheckMove(index)) { _state = ControllerState.Move; }
                else { _state = ControllerState.Hold; }
                return true;

            case (TouchPhase.Ended):
                _state = ControllerState.Up;
                break;

            // Canceled lands here and reports no input.
            default:
                return false;
            }
            // Only Down and Up reach this line; the distance sum restarts for the next press.
            _movingDistance = 0;
            return true;

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            // Down is checked before held because GetMouseButton is also true on the press frame;
            // this order makes the first frame report Down. On the release frame GetMouseButton is
            // false, so the Up branch is reached.
            if (Input.GetMouseButtonDown(index))
            {
                _currentPoint = GetPoint(index);
                _state = ControllerState.Down;
            }

            else if (Input.GetMouseButton(index))
            {
                if (CheckMove(index)) { _state = ControllerState.Move; }
                else { _state = ControllerState.Hold; }
                return true;
            }
            else if (Input.GetMouseButtonUp(index))
            {
                _state = ControllerState.Up;
            }
            else { return false; }

            _movingDistance = 0;
            return true;
        }
    }

    /// <summary>
    /// 입력 발생 여부.
    /// </summary>
    public static bool GetControl()
    {
        return GetControl(0);
    }

    /// <summary>
    /// 해당 Touch에 대한 입력 발생 여부. ( Down, Up 만 지원 )
    /// </summary>
    public static bool GetDownUp(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
            case (RuntimePlatform.Android):
            case (RuntimePlatform.IPhonePlayer):
                if (Input.touches.Length < index + 1) { return false; }
                // Moved and Stationary are ignored and CheckMove is not called, so this query does
                // not add to the distance sum.
                switch (Input.touches[index].phase)
                {

                    case (TouchPhase.Began):
                        _currentPoint = GetPoint(index);
                        _state = ControllerState.Down;
                        break;

                    case (TouchPhase.Ended):
                        _state = ControllerState.Up;
                        break;

                    default:
                        return false;
                }
                _movingDistance = 0;
                return true;

            default:
                if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
                if (Input.GetMouseButtonDown(index))
                {
                    _currentPoint = GetPoint(index);
                    _state = ControllerState.Down;
                }

                else if (Input.GetMouseButtonUp(index))
                {
                    _state = ControllerState.Up;
                }
                else { return false; }

                _movingDistance = 0;
                return true;
        }
    }
    /// <summary>
    /// 입력 발생 여부. ( Down, Up 만 지원 )
    /// </summary>
    public static bool GetDownUp()
    {
        return GetDownUp(0);
    }

    /// <summary>
    /// 홀드와 드래그중일 경우 같이 받는 함수.
    /// </summary>
    public static bool GetHoldMove(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            if (Input.touches.Length < index + 1) { return false; }

            // The distance sum is never reset here, so once the dead zone is crossed this keeps
            // reporting Move until a Down or Up query clears it.
            switch (Input.touches[index].phase)
            {
            case (TouchPhase.Moved):
            case (TouchPhase.Stationary):
                if (CheckMove(index)) { _state = ControllerState.Move; }
                else { _state = ControllerState.Hold; }
                return true;
            default:
                return false;
            }

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            if (!Input.GetMouseButton(index)) { return false; }
            if (CheckMove(index)) { _state = ControllerState.Move; }
            else { _state = ControllerState.Hold; }

            return true;
        }
    }

    /// <summary>
    /// 홀드와 드래그중일 경우 같이 받는 함수.
    /// </summary>
    public static bool GetHoldMove()
    {
        return GetHoldMove(0);
    }

    /// <summary>
    /// Touch Down에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetDown(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            if (Input.touches.Length < index + 1) { return false; }
            // True only on the frame the touch begins; the start point recorded here is where
            // CheckMove measures from.
            if (Input.touches[index].phase != TouchPhase.Began) { return false; }
            _currentPoint = GetPoint(index);
            _movingDistance = 0;
            _state = ControllerState.Down;
            break;

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            if (!Input.GetMouseButtonDown(index)) { return false; }
            _currentPoint = GetPoint(index);
            _movingDistance = 0;
            _state = ControllerState.Down;
            break;
        }
        return true;
    }

    /// <summary>
    /// Touch Down에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetDown()
    {
        return GetDown(0);
    }

    /// <summary>
    /// Touch Hold에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetHold(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            if (Input.touches.Length < index + 1) { return false; }
            Touch touch = Input.touches[index];
            // Only a Stationary frame counts. State becomes Hold even when the return is false
            // because the touch has moved past the dead zone.
            if (touch.phase == TouchPhase.Stationary)
            {
                _state = ControllerState.Hold;
                return !CheckMove(index);
            }
            return false;

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            if (!Input.GetMouseButton(index)) { return false; }
            _state = ControllerState.Hold;
            // For the mouse, any held frame counts, including the press frame, whereas a touch in
            // its Began frame does not.
            return !CheckMove(index);
        }
    }

    /// <summary>
    /// Touch Hold에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetHold()
    {
        return GetHold(0);
    }

    /// <summary>
    /// Touch Moving에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetMove(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            if (Input.touches.Length < index + 1) { return false; }
            Touch touch = Input.touches[index];
            // State becomes Move even when CheckMove returns false because the distance is still
            // inside the dead zone.
            if (touch.phase == TouchPhase.Moved)
            {
                _state = ControllerState.Move;
                return CheckMove(index);
            }
            return false;

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            if (!Input.GetMouseButton(index)) { return false; }
            _state = ControllerState.Move;
            return CheckMove(index);
        }
    }
    /// <summary>
    /// Touch Moving에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetMove()
    {
        return GetMove(0);
    }

    /// <summary>
    /// Touch Up에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetUp(int index)
    {
        _state = ControllerState.None;
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            if (Input.touches.Length < index + 1) { return false; }
            Touch touch = Input.touches[index];
            // Up clears the distance sum so the next press starts from zero.
            if (touch.phase == TouchPhase.Ended)
            {
                _movingDistance = 0;
                _state = ControllerState.Up;
                return true;
            }
            return false;

        default:
            if (index > MOUSE_BUTTON_INDEX_LIMIT) { return false; }
            if (Input.GetMouseButtonUp(index))
            {
                _movingDistance = 0;
                _state = ControllerState.Up;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Touch Up에 대한 입력 발생 여부.
    /// </summary>
    public static bool GetUp()
    {
        return GetUp(0);
    }

    /// <summary>
    /// Touch No에 따른 Touch Point값을 가져온다.
    /// </summary>
    public static Vector2 GetPoint(int index)
    {
        switch (Application.platform)
        {
        case (RuntimePlatform.Android):
        case (RuntimePlatform.IPhonePlayer):
            // A missing touch gives Vector2.zero.
            if (Input.touches.Length < index + 1) { return Vector2.zero; }
            return Input.touches[index].position;

        default:
            // The index is ignored for the mouse; the Vector3 position is converted to Vector2 and
            // z is dropped.
            return Input.mousePosition;
        }
    }

    /// <summary>
    /// 가장 첫번째 Touch의 Point를 가져온다.
    /// </summary>
    public static Vector2 GetPoint()
    {
        return GetPoint(0);
    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    #region 내부 함수
    //////////////////////////////////////////////////////////////////////
    /// <summary>
    /// DeadZone 안에 들었는지 체크.
    /// </summary>
    private static bool CheckMove(int index)
    {
        // The previous point advances each call, so the sum grows frame by frame. Example: start
        // at (100,100), then (105,100), (112,100), (117,100) gives sums 5, 12, 17, and Move begins
        // at the third step.
        _previousPoint = _currentPoint;
        _currentPoint = GetPoint(index);
        _movingDistance += Vector2.Distance(_previousPoint, _currentPoint);
        if (_movingDistance > DEAD_ZONE) { return true; }
        return false;
    }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    #region 프로퍼티
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 컨트롤 상태.
    /// </summary>
    public static ControllerState State { get { return _state; } }
    //////////////////////////////////////////////////////////////////////
    #endregion
    //////////////////////////////////////////////////////////////////////
}
