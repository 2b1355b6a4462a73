using UnityEngine;

/// <summary>
/// Base of every screen handler; Scene calls DoDataExchange once when it makes the screen.
/// </summary>
public interface IHandlerBase
{
    void DoDataExchange();
}
