using UnityEngine;

/// <summary>
/// Base of the pooled widgets. BMPool.Abandon calls Release, which puts the widget back in its
/// start state through Reset before it waits for the next GetItem.
/// </summary>
public class BMRecycler : MonoBehaviour
{
    public virtual void Reset()
    {
    }

    public virtual void Release()
    {
        Reset();
    }
}
