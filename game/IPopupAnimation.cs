using UnityEngine;

/// <summary>
/// Popups that animate in and out; the leave animation calls back when it is done.
/// </summary>
public interface IPopupAnimation
{
    void OnEnterPopupAnimation();
    void OnLeavePopupAnimation(System.Action _callback);
}
