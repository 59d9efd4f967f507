/*
 * A collectible shard that registers with GameProgress and saves its id and collected flag. Load
 * reads one boolean, discarding it for the noLoadOnReset mode to keep the stream aligned. If the
 * shard is collected, Load hides it and gives it back to the player without saving.
 */
using System.IO;
using UnityEngine;

public class OrbShard : Collectible
{
    public Transform respawnPoint;
    public int orbShardId = -1;
    public GameProgress.GameMode orbShardType = GameProgress.GameMode.Morpheus;

    protected override void Start()
    {
        base.Start();

        GameProgress.Instance.RegisterOrbShard(this);
    }

    public override void DoCollect(Player player, bool save = true)
    {
        base.DoCollect(player);

        player.CollectOrbShard(this, save);

        UpdateIcons();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(orbShardId);
        writer.Write(collected);
    }
    public void Load(BinaryReader reader)
    {
        if((int)orbShardType != GameProgress.noLoadOnReset)
        {
            collected = reader.ReadBoolean();
        }
        else
        {
            reader.ReadBoolean();
        }

        if(collected)
        {
            Hide();
            GameProgress.Instance.player.CollectOrbShard(this, false);

            UpdateIcons();
        }
    }
}
