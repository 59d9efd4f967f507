/*
 * A socket where the player places a carried orb. Entering it while carrying at least one orb,
 * with the socket not yet active, activates the pressure plate, shows the orb, plays a sound,
 * takes the orb from the player and tells GameProgress. Load reuses ActivateSocket with onLoad
 * true, which skips the sound and the hand-over. Editor callbacks give each unlocked socket the
 * smallest socket id that no other socket uses.
 */
using System.IO;
using UnityEngine;

public class Socket : MonoBehaviour
{
    public PressurePlate pressurePlate;
    public GameObject orbSprite;
    public int socketId = -1;
    public bool lockedId;
    public GameProgress.GameMode socketType = GameProgress.GameMode.Neo;

    [HideInInspector]
    public bool activated;

    private void Start()
    {
        // The orb sprite mirrors activated at Start.
        orbSprite.SetActive(activated);

        GameProgress.Instance.RegisterSocket(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!activated && collision.enabled && collision.gameObject.CompareTag("Player") && GameProgress.Instance.player.carryingOrbs.Count > 0)
        {
            ActivateSocket();
        }
    }

    public void ActivateSocket(bool onLoad = false)
    {
        pressurePlate.ActivatePlate(onLoad);
        orbSprite.SetActive(true);
        if (!onLoad)
        {
            GetComponent<AudioSource>().Play();
            GameProgress.Instance.player.PlaceOrb(this);
        }

        // GameProgress is notified on both paths; the second argument is false only when restoring
        // from a load.
        GameProgress.Instance.ActivateSocket(this, !onLoad);
    }

    private void OnValidate()
    {
        GenerateId();
    }
    private void Reset()
    {
        GenerateId();
    }
    /// <summary>
    /// Resets the id to -1 so the socket's own old id does not block it, then takes the first id
    /// from 0 upward that no other socket holds.
    /// </summary>
    private void GenerateId()
    {
        if(lockedId)
        {
            return;
        }

        socketId = -1;
        Socket[] sockets = GameObject.FindObjectsOfType<Socket>();
        int currentId = 0;
        while(socketId == -1)
        {
            bool available = true;

            foreach(Socket currentSocket in sockets)
            {
                if(currentId == currentSocket.socketId)
                {
                    available = false;
                    break;
                }
            }

            if(available)
            {
                socketId = currentId;
                break;
            }

            currentId += 1;
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(socketId);
        writer.Write(activated);
    }
    public void Load(BinaryReader reader)
    {
        if((int)socketType != GameProgress.noLoadOnReset)
        {
            activated = reader.ReadBoolean();
        }
        else
        {
            // For the noLoadOnReset mode the value is read and discarded so the stream stays
            // aligned.
            reader.ReadBoolean();
        }

        if (activated)
        {
            ActivateSocket(true);
        }
    }
}
