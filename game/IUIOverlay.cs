/*
 * Contract for overlays that are told when they are entered, with a parameter, and when they are
 * left.
 */
using UnityEngine;

public interface IUIOverlay
{
    void OnEnterUIOveray( object param);
    void OnLeaveUIOveray();
}
