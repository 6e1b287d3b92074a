using System.Collections.Generic;
using Solmevio.Patterns;

/// <summary>
/// Registry of the work that can be paused.
/// </summary>
public class RenrenorPausable : SingletonClass<RenrenorPausable>
{
    protected List<IPausable> m_lPausables = new List<IPausable>();

    /// <summary>
    /// Registers the work once; adding it again changes nothing.
    /// </summary>
    public void AddPausable(IPausable pPausable)
    {
        if (!m_lPausables.Contains(pPausable))
        {
            m_lPausables.Add(pPausable);
        }
    }
}
