using System.IO;
using UnityEngine;

/// <summary>
/// Block (tag Destructible) that a bullet breaks for good; the broken state is saved and reloaded.
/// </summary>
public class Destructible : MonoBehaviour
{
    public int destructibleId = -1;
    public bool isBroken = false;
    public GameProgress.GameMode destructibleType;

    void Start()
    {
        GameProgress.Instance.RegisterDestructible(this);
    }

    public void Break()
    {
        if (isBroken)
            return;

        DoBreak(false);
    }

    /// <summary>
    /// Clears the block out of the way; only a break in play is saved.
    /// </summary>
    protected void DoBreak(bool onLoad)
    {
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Renderer>().enabled = false;

        GameProgress.Instance.BreakDestructible(this, !onLoad);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(destructibleId);
        writer.Write(isBroken);
    }

    public void Load(BinaryReader reader)
    {
        // Blocks of the noLoadOnReset mode still read the flag to keep the stream aligned but
        // ignore its value.
        if ((int)destructibleType != GameProgress.noLoadOnReset)
            isBroken = reader.ReadBoolean();
        else
            reader.ReadBoolean();

        if (isBroken)
            DoBreak(true);
    }
}
