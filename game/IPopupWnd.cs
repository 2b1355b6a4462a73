using UnityEngine;

/// <summary>
/// Implemented by popups: enter receives the parameter given to Scene.ShowPopup, and leave is called
/// when Scene.ClosePopup takes it off the stack.
/// </summary>
public interface IPopupWnd
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}
