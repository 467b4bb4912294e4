/*
 * Relays found and lost messages for a named target to the handlers attached to mFound and mLost.
 * If no handler is attached, the message is ignored.
 */
using UnityEngine;

public class ARTrigger : MonoBehaviour
{
    public delegate void Function(string name);

    public Function mFound;
    public Function mLost;

    /// <summary>
    /// AR识别触发委托
    /// </summary>
    /// <param name="name">目标名称</param>
    void F_Found(string name)
    {
        if (this.mFound != null)
            this.mFound(name);
    }

    //AR识别失去委托 
    void F_Lost(string name)
    {
        if (this.mLost != null)
            this.mLost(name);
    }
}
