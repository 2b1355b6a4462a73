using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// animation interface
/// </summary>
public interface IAnimationHandler
{
    /// <summary>
    /// Coroutines that run a show or hide animation.
    /// </summary>
    IEnumerator CoShowAnimation();
    IEnumerator CoHideAnimation();
}

/// <summary>
/// scene interface
/// </summary>
public interface IGameScene : IHandlerBase
{
    /// <summary>
    /// Scene lifecycle hooks: enter receives an optional parameter, and leave is called on exit.
    /// </summary>
    void OnEnterScene(object param);
    void OnLeaveScene();
}
